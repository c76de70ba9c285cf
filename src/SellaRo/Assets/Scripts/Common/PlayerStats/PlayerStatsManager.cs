namespace SellaRo.Assets.Scripts.Common.PlayerStats
{
    /// <summary>
    /// The player's statistics of one fight, uploaded after it.
    /// </summary>
    public class GameStats
    {
    }

    public class PlayerStatsManager
    {
        public static PlayerStatsManager Instance { get; } = new PlayerStatsManager();

        public GameStats LastGameStats { get; set; }
    }
}
