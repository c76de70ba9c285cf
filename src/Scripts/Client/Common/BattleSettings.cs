namespace Scripts.Client.Common
{
    /// <summary>
    /// The gem board's settings, initialized at startup. Nothing reads them, so there is nothing
    /// to load.
    /// </summary>
    public static class GemBoardSettings
    {
        public static void Initialize()
        {
        }
    }

    /// <summary>
    /// The battle's settings, initialized at startup. Nothing reads them, so there is nothing to
    /// load.
    /// </summary>
    public static class BattleSettings
    {
        public static void Initialize()
        {
        }
    }
}
