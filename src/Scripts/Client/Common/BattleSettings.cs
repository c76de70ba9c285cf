namespace Scripts.Client.Common
{
    /// <summary>
    /// The gem board's settings, initialized at startup. The gem board that reads them is not part
    /// of this code, so there is nothing to load.
    /// </summary>
    public static class GemBoardSettings
    {
        public static void Initialize()
        {
        }
    }

    /// <summary>
    /// The battle's settings, initialized at startup. The battle that reads them is not part of this
    /// code, so there is nothing to load.
    /// </summary>
    public static class BattleSettings
    {
        public static void Initialize()
        {
        }
    }
}
