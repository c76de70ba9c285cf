// Stand-in for TextMesh Pro (TMPro): text components that hold their text; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize { get; set; } = 36;
        public bool richText { get; set; } = true;
        public void SetText(string value) => text = value;
    }

    public partial class TextMeshProUGUI : TMP_Text { }

    /// <summary>Holds its text and fires its events as the Unity UI input field does.</summary>
    public partial class TMP_InputField : InputField
    {
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
    }
}
