// Stands in for Unity's ParticleSystem: the emission module's flag is kept; no particles exist.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _emissionEnabled = true;

        public EmissionModule emission => new EmissionModule(this);

        public void Play() { }
        public void Stop() { }

        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._emissionEnabled; set => _ps._emissionEnabled = value; }
        }
    }
}
