// Stand-in for TextMesh Pro (TMPro): text components that hold their text; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    /// <summary>Holds its text and fires its events as the Unity UI input field does.</summary>
    public partial class TMP_InputField : InputField { }
}
