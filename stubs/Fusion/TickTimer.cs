// Stand-in for Photon Fusion's TickTimer: a countdown to a simulation tick of a runner.
using System;

namespace Fusion
{
    /// <summary>
    /// Holds the tick it ends at (0: not running, as TickTimer.None). It reads the runner's Tick,
    /// which follows the engine clock from the start of the session, so a timer of n seconds
    /// expires after n seconds of frames.
    /// </summary>
    public struct TickTimer
    {
        private int _target;

        public static TickTimer None => default;

        public bool IsRunning => _target != 0;

        public static TickTimer CreateFromSeconds(NetworkRunner runner, float delayInSeconds)
        {
            int ticks = Math.Max(0, (int)Math.Ceiling(delayInSeconds / runner.DeltaTime));
            return new TickTimer { _target = runner.Tick + ticks };
        }

        public bool Expired(NetworkRunner runner) => IsRunning && runner.Tick >= _target;

        /// <summary>Seconds left (0 once expired); null when not running.</summary>
        public float? RemainingTime(NetworkRunner runner) =>
            IsRunning ? Math.Max(0, _target - runner.Tick) * runner.DeltaTime : null;
    }
}
