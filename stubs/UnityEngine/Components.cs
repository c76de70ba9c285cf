// Stand-in for the Unity engine (UnityEngine): assets (blank unless read from a file) and scene components that hold state.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public partial class Sprite : Object { }

    public partial class Texture : Object { }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public partial class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Keeps the triggers and states it is given; no animation runs.</summary>
    public partial class Animator : Behaviour
    {
        public readonly List<string> Triggers = new List<string>();
        public string State { get; private set; }
        public void SetTrigger(string name) => Triggers.Add(name);
        public void Play(string stateName) => State = stateName;
    }
}
