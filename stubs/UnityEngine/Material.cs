// Stand-in for the Unity engine (UnityEngine): Material, and the material a UI graphic is drawn with (nothing is drawn).
namespace UnityEngine
{
    public partial class Material : Object { }
}

namespace UnityEngine.UI
{
    public partial class Graphic
    {
        public virtual Material material { get; set; }
    }
}
