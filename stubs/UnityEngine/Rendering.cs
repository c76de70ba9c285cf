// Stand-in for the Unity engine (UnityEngine): Camera, Canvas and ParticleSystem; they keep their settings, nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceCamera }

    /// <summary>An orthographic camera: viewport (0,0)-(1,1) spans 2·orthographicSize high and aspect times that wide around its position.</summary>
    public partial class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = 16f / 9f;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var offset = position - transform.position;
            // Camera rotation is ignored here, unlike Unity, which maps the point through the
            // camera's full transform.
            return new Vector3(0.5f + offset.x / (2 * orthographicSize * aspect), 0.5f + offset.y / (2 * orthographicSize), offset.z);
        }
    }

    public sealed partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float planeDistance { get; set; } = 100;
        /// <summary>
        /// A plain setting here, not taken from the screen as in Unity.
        /// </summary>
        public Rect pixelRect { get; set; } = new Rect(0, 0, 1920, 1080);
        public float scaleFactor { get; set; } = 1;
    }

    public sealed partial class ParticleSystem : Component
    {
        MinMaxCurve _rateOverTime = 10;

        public EmissionModule emission => new EmissionModule(this);

        public partial struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public MinMaxCurve rateOverTime { get => _system._rateOverTime; set => _system._rateOverTime = value; }
        }

        public partial struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public partial struct Particle { }
    }
}
