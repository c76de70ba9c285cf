namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>The client's version, shown by SettingsScreen as "1.Major.Minor(Build)".</summary>
    public static class ClientVersion
    {
        public const int MajorVersion = 0;
        public const int MinorVersion = 1;
        public const int BuildNumber = 1;
    }
}
