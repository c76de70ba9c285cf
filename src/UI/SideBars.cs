namespace SellaRo.Assets.Scripts.Client.UI
{
    /// <summary>
    /// Whether the menu's side bars are shown; the fight-end screens turn them back on.
    /// </summary>
    public static class SideBars
    {
        public static bool ShouldShow { get; set; }
    }
}
