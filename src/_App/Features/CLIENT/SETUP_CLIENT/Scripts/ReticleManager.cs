using UnityEngine;

namespace _App.Features.CLIENT.SETUP_CLIENT.Scripts
{
    /// <summary>
    /// How the player points: with the free mouse cursor (menus) or a reticle at the screen centre
    /// (the cursor locked and hidden).
    /// </summary>
    public class ReticleManager : MonoBehaviour
    {
        public enum ControlMode
        {
            MouseCursor,
            Reticle
        }

        public void SetControlMode(ControlMode mode)
        {
            Cursor.visible = mode == ControlMode.MouseCursor;
            Cursor.lockState = mode == ControlMode.MouseCursor ? CursorLockMode.None : CursorLockMode.Locked;
        }
    }
}
