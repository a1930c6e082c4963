// Stand-in for Unity's ParticleSystem and Animator: play state and particle count kept as Unity reports them (no simulation).
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        /// <summary>
        /// Stays 0: nothing here emits, whereas a playing Unity system with emission gains
        /// particles.
        /// </summary>
        public int particleCount { get; private set; }
        /// <summary>
        /// Only Simulate advances it; Unity also advances it each frame while the system plays.
        /// </summary>
        public float time { get; set; }

        private ParticleSystem[] Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true) { foreach (var p in Targets(withChildren)) { p.isPlaying = true; p.isPaused = false; } }

        public void Pause(bool withChildren = true) { foreach (var p in Targets(withChildren)) if (p.isPlaying) { p.isPlaying = false; p.isPaused = true; } }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in Targets(withChildren))
            {
                p.isPlaying = p.isPaused = false;
                p.time = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.particleCount = 0;
            }
        }

        public void Clear(bool withChildren = true) { foreach (var p in Targets(withChildren)) p.particleCount = 0; }

        /// <summary>Fast-forwards by t seconds (restart first resets it) and leaves the system paused, as Unity does.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var p in Targets(withChildren))
            {
                if (restart) { p.time = 0f; p.particleCount = 0; }
                p.time += t;
                p.isPlaying = false;
                p.isPaused = true;
            }
        }
    }

    public class Animator : Behaviour { }
}
