/*
 * Sets or clears the mouse cursor image, taking the hotspot as a fraction of the texture size.
 */
using UnityEngine;

namespace Elrenex.Shared.Utils
{
    /// <summary>
    /// Changes mouse cursor to given texture
    /// </summary>
    public class SvCursor
    {
        public static void SetCursor(Texture2D texture, Vector2? hotspot = null, CursorMode mode = CursorMode.Auto)
        {
            hotspot ??= Vector2.zero;
            if (texture != null)
            {
                // A hotspot of (0.5, 0.5) on a 32x32 texture becomes pixel (16, 16).
                hotspot = new Vector2(texture.width * hotspot.Value.x, texture.height * hotspot.Value.y);
            }

            // Resetting first means a null texture leaves the default cursor in place.
            Reset();

            if (texture != null)
            {
                Cursor.SetCursor(texture, (Vector2)hotspot, mode);
            }
        }

        public static void Reset()
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }
}
