using System;

namespace Elrenex.Features.Client.XR.Input
{
    /// <summary>
    /// One-shot controller actions sent with the network input; hides the Input System's
    /// InputAction inside this namespace.
    /// </summary>
    [Flags]
    public enum InputAction
    {
        GRAB = 1 << 0,
        USE = 1 << 1,
        DROP = 1 << 2,
        TELEPORT = 1 << 3,
        GRABBED_OBJECT_ACTION = 1 << 4,
    }
}
