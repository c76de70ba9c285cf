namespace SellaRo.Assets.Scripts.Common.User
{
    /// <summary>
    /// A hero card the player owns.
    /// </summary>
    public class UserHeroData : HeroData
    {
        public long HeroId { get; set; }
        public int Experience { get; set; }
    }
}
