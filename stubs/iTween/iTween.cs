// Stand-in for the iTween animation plugin (global namespace): only the enums the game passes to its tween helpers.
public partial class iTween
{
    public enum EaseType { linear, easeOutCirc }

    public enum LoopType { none }
}
