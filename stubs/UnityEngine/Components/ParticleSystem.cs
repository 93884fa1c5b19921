// Stands in for Unity's ParticleSystem: playing state and module values are kept; no particles exist.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _emissionEnabled = true;

        public bool isPlaying { get; private set; }
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }

        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._emissionEnabled; set => _ps._emissionEnabled = value; }
        }
    }
}
