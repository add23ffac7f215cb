// Stand-in for the Unity engine's particles, written from the game's calls: ParticleSystem with its emission
// and shape modules (structs that write through to the system, as the engine's do) and its renderer, and the
// legacy ParticleAnimator and ParticleRenderer. No particles are simulated: the settings are kept for reading.
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed partial class ParticleSystem : Component
    {
        private float rateOverTimeMultiplierField = 10f;
        private Vector3 shapeBoxField = Vector3.one;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public float rateOverTimeMultiplier
            {
                get { return system.rateOverTimeMultiplierField; }
                set { system.rateOverTimeMultiplierField = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public Vector3 box
            {
                get { return system.shapeBoxField; }
                set { system.shapeBoxField = value; }
            }
        }
    }

    public sealed partial class ParticleSystemRenderer : Renderer { }

    public sealed partial class ParticleRenderer : Renderer { }

    public sealed partial class ParticleAnimator : Component
    {
        private Color[] colorAnimationField = { Color.white, Color.white, Color.white, Color.white, Color.white };

        /// <summary>The five colour keys; reading gives a copy, as the engine does, so changes need assigning back.</summary>
        public Color[] colorAnimation
        {
            get { return (Color[])colorAnimationField.Clone(); }
            set { colorAnimationField = value == null ? new Color[0] : (Color[])value.Clone(); }
        }
    }
}
