/*
 * Defines a theme as a ScriptableObject asset that can be created from the editor's asset menu,
 * and exposes its fields through IThemeData. The nested classes mirror those in
 * SerializableThemeData field for field with the same defaults. Their Header attributes only group
 * the fields in the Inspector and have no effect at runtime. Property getters return the live
 * fields, so edits made in the Inspector reach readers immediately, and OnValidate raises
 * OnChanged to notify subscribers of those edits.
 */
using System;
using System.Collections.Generic;
using Elrenex.Core.Serializable.Runtime;
using TMPro;
using UnityEngine;

namespace Elrenex.Core.UI.Theme.Runtime.Data
{
    /// <summary>
    /// The menu entry creates an asset named ThemeData by default; InternalThemeLoader finds such
    /// assets only when they sit under a Resources folder at its configured path.
    /// </summary>
    [CreateAssetMenu(fileName = "ThemeData", menuName = "Theme/ThemeData")]
    public class ThemeData : ScriptableObject, IThemeData
    {
        public string themeName;

        /// <summary>
        /// Unity does not serialize this delegate, so subscriptions are not saved with the asset
        /// and exist only in memory.
        /// </summary>
        public event Action OnChanged;
        public ColorPalette colors = new();
        public ThemeTypography typography = new();
        public ThemeSpacing spacing = new();
        public ThemeState state = new();
        public SerializableDictionary<string, Sprite> sprites = new();

        private IThemeData _themeDataImplementation;

        /// <summary>
        /// Unity calls OnValidate in the editor when the script loads or a serialized value changes
        /// in the Inspector; the null-conditional invoke makes it do nothing when there are no
        /// subscribers.
        /// </summary>
        private void OnValidate()
        {
            OnChanged?.Invoke();
        }

        /// <summary>
        /// Always true for this asset type, in contrast to SerializableThemeData.
        /// </summary>
        public bool IsBuiltIn => true;
        public string ThemeName => themeName;
        public IColorPalette Colors => colors;
        public ITypography Typography => typography;
        public ISpacing Spacing => spacing;
        public IState State => state;
        public IDictionary<string, Sprite> Sprites => sprites;

        [Serializable]
        public class ThemeSpacing : ISpacing
        {
            /// <summary>
            /// A Header labels the field it precedes, and the Inspector draws the fields that
            /// follow beneath that label until the next Header.
            /// </summary>
            [Header("Spacing")] public float xxs = 4f;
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
            /// Each On color below its base is the one GetForeGroundColor returns for that base,
            /// for example onPrimary for Primary.
            /// </summary>
            [Header("Primary Colors")] public Color primary = new Color32(59, 130, 246, 255);
            public Color onPrimary = Color.white;

            [Header("Secondary Colors")] public Color secondary = new Color32(251, 192, 36, 255);
            public Color onSecondary = Color.black;

            [Header("Background Colors")] public Color background = Color.white;
            public Color onBackground = Color.black;

            [Header("Surface Colors")] public Color surface = Color.white;
            public Color onSurface = Color.black;

            [Header("Error Colors")] public Color error = new Color32(220, 38, 38, 255);
            public Color onError = Color.white;

            [Header("Success Colors")] public Color success = new Color32(34, 197, 94, 255);
            public Color onSuccess = Color.white;

            [Header("Info Colors")] public Color info = new Color32(58, 191, 248, 255);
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
            /// fontFamily has no default and is null until a font asset is assigned in the
            /// Inspector.
            /// </summary>
            [Header("Font Settings")] public TMP_FontAsset fontFamily;

            [Header("Font Sizes")] public int xxs = 8;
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
            [Header("State Colors")] public Color hoverColor = new Color32(209, 213, 219, 255);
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
