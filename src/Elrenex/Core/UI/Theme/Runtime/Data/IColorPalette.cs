/*
 * Read-only contract for a theme's named colors; each base color has an On counterpart, which
 * ThemeDataExtensions.GetForeGroundColor returns for content drawn on that base.
 */
using UnityEngine;

namespace Elrenex.Core.UI.Theme.Runtime.Data
{
    public interface IColorPalette
    {
        Color Primary { get; }
        Color OnPrimary { get; }
        Color Secondary { get; }
        Color OnSecondary { get; }
        Color Background { get; }
        Color OnBackground { get; }
        Color Surface { get; }
        Color OnSurface { get; }
        Color Error { get; }
        Color OnError { get; }
        Color Success { get; }
        Color OnSuccess { get; }
        Color Info { get; }
        Color OnInfo { get; }
    }
}
