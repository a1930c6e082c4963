/*
 * Holds a theme in a plain [Serializable] class rather than a ScriptableObject asset, and exposes
 * its fields through the IThemeData contract. Each nested class mirrors one interface group, and
 * its properties return the public fields directly, so any change to a field is seen by readers
 * right away. The default values match those in ThemeData, so a new instance of either type starts
 * with the same palette, sizes and spacing. IsBuiltIn returns false here and true in ThemeData,
 * which lets callers tell the two sources apart.
 */
using System;
using System.Collections.Generic;
using Elrenex.Core.Serializable.Runtime;
using TMPro;
using UnityEngine;

namespace Elrenex.Core.UI.Theme.Runtime.Data
{
    [Serializable]
    public class SerializableThemeData : IThemeData
    {
        public string themeName;

        public event Action OnChanged;
        /// <summary>
        /// Each group is created with new(), so a freshly constructed instance has every group
        /// filled with defaults rather than null.
        /// </summary>
        public ColorPalette colors = new();
        public ThemeTypography typography = new();
        public ThemeSpacing spacing = new();
        public ThemeState state = new();
        /// <summary>
        /// Sprites returns this same dictionary object as an IDictionary, so a caller that adds or
        /// removes entries through it changes this theme's stored sprites.
        /// </summary>
        public SerializableDictionary<string, Sprite> sprites = new();

        /// <summary>
        /// Always false for this type, while ThemeData always returns true.
        /// </summary>
        public bool IsBuiltIn => false;
        public string ThemeName => themeName;
        public IColorPalette Colors => colors;
        public ITypography Typography => typography;
        public ISpacing Spacing => spacing;
        public IState State => state;
        public IDictionary<string, Sprite> Sprites => sprites;

        [Serializable]
        public class ThemeSpacing : ISpacing
        {
            public float xxs = 4f;
            public float xs = 8f;
            public float sm = 16f;
            public float md = 24f;
            public float lg = 32f;
            public float xl = 40f;
            public float xxl = 48f;
            public float Xxs => xxs;
            public float Xs => xs;
            public float Sm => sm;
            public float Md => md;
            public float Lg => lg;
            public float Xl => xl;
            public float Xxl => xxl;
        }

        [Serializable]
        public class ColorPalette : IColorPalette
        {
            /// <summary>
            /// Color32 takes bytes from 0 to 255 and converts to Color's 0 to 1 floats, so 59
            /// becomes about 0.231 and 255 becomes 1.
            /// </summary>
            public Color primary = new Color32(59, 130, 246, 255);
            public Color onPrimary = Color.white;
            public Color secondary = new Color32(251, 192, 36, 255);
            public Color onSecondary = Color.black;
            public Color background = Color.white;
            public Color onBackground = Color.black;
            public Color surface = Color.white;
            public Color onSurface = Color.black;
            public Color error = new Color32(220, 38, 38, 255);
            public Color onError = Color.white;
            public Color success = new Color32(34, 197, 94, 255);
            public Color onSuccess = Color.white;
            public Color info = new Color32(58, 191, 248, 255);
            public Color onInfo = Color.black;

            public Color Primary => primary;
            public Color OnPrimary => onPrimary;
            public Color Secondary => secondary;
            public Color OnSecondary => onSecondary;
            public Color Background => background;
            public Color OnBackground => onBackground;
            public Color Surface => surface;
            public Color OnSurface => onSurface;
            public Color Error => error;
            public Color OnError => onError;
            public Color Success => success;
            public Color OnSuccess => onSuccess;
            public Color Info => info;
            public Color OnInfo => onInfo;
        }

        [Serializable]
        public class ThemeTypography : ITypography
        {
            /// <summary>
            /// fontFamily has no default and stays null until a font asset is assigned.
            /// </summary>
            public TMP_FontAsset fontFamily;
            public int xxs = 8;
            public int xs = 12;
            public int sm = 16;
            public int md = 20;
            public int lg = 24;
            public int xl = 32;
            public int xxl = 40;
            public TMP_FontAsset FontFamily => fontFamily;
            public int Xxs => xxs;
            public int Xs => xs;
            public int Sm => sm;
            public int Md => md;
            public int Lg => lg;
            public int Xl => xl;
            public int Xxl => xxl;
        }

        [Serializable]
        public class ThemeState : IState
        {
            /// <summary>
            /// The default focus color is the same as the default primary color, Color32(59, 130,
            /// 246, 255).
            /// </summary>
            public Color hoverColor = new Color32(209, 213, 219, 255);
            public Color focusColor = new Color32(59, 130, 246, 255);
            public float hoverScale = 1.05f;
            public float focusScale = 1.1f;
            public Color HoverColor => hoverColor;
            public Color FocusColor => focusColor;
            public float HoverScale => hoverScale;
            public float FocusScale => focusScale;
        }
    }
}
