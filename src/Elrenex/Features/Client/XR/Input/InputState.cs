using System;

namespace Elrenex.Features.Client.XR.Input
{
    /// <summary>
    /// Controller states held at the time of a network input poll.
    /// </summary>
    [Flags]
    public enum InputState
    {
        GRAB_HOLD = 1 << 0,
        OCCULUS_CONTROLS = 1 << 1,
        GRABBED_OBJECT_HOLD = 1 << 2,
    }
}
