/*
 * Read-only contract for a whole theme: its name, built-in flag, color, type, spacing and state
 * groups, a sprite lookup and a change event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Core.UI.Theme.Runtime.Data
{
    public interface IThemeData
    {
        bool IsBuiltIn { get; }
        string ThemeName { get; }
        IColorPalette Colors { get; }
        ITypography Typography { get; }
        ISpacing Spacing { get; }
        IState State { get; }
        IDictionary<string, Sprite> Sprites { get; }
        event Action OnChanged;
    }
}
