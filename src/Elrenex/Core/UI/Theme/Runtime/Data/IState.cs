/*
 * Read-only contract for hover and focus colors and their scale factors.
 */
using UnityEngine;

namespace Elrenex.Core.UI.Theme.Runtime.Data
{
    public interface IState
    {
        Color HoverColor { get; }
        Color FocusColor { get; }
        float HoverScale { get; }
        float FocusScale { get; }
    }
}
