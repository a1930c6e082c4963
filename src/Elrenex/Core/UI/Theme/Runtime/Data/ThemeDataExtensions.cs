/*
 * Resolves theme colors from an enum value rather than a property name. GetColor maps each palette
 * entry to the matching property of theme.Colors. GetForeGroundColor maps a base color to its On
 * counterpart, the color for content drawn on that base. Both return a nullable Color, so None can
 * stand for no color. Both throw for any value they have no case for.
 */
using System;
using UnityEngine;

namespace Elrenex.Core.UI.Theme.Runtime.Data
{
    public enum EColorPalettes
    {
        /// <summary>
        /// None is the enum's default value, so an unset field of this type resolves to null in
        /// both lookups instead of to a color.
        /// </summary>
        None,
        Primary,
        OnPrimary,
        Secondary,
        OnSecondary,
        Background,
        OnBackground,
        Surface,
        OnSurface,
        Error,
        OnError,
        Success,
        OnSuccess,
        Info,
        OnInfo,
    }

    public static class ThemeDataExtensions
    {
        /// <summary>
        /// Reads theme.Colors on each call, so the result reflects current field values; a null
        /// theme or a null Colors group throws a NullReferenceException for every value except
        /// None.
        /// </summary>
        public static Color? GetColor(this IThemeData theme, EColorPalettes colorPalette)
        {
            switch (colorPalette)
            {
                case EColorPalettes.Primary:
                    return theme.Colors.Primary;
                case EColorPalettes.OnPrimary:
                    return theme.Colors.OnPrimary;
                case EColorPalettes.Secondary:
                    return theme.Colors.Secondary;
                case EColorPalettes.OnSecondary:
                    return theme.Colors.OnSecondary;
                case EColorPalettes.Background:
                    return theme.Colors.Background;
                case EColorPalettes.OnBackground:
                    return theme.Colors.OnBackground;
                case EColorPalettes.Surface:
                    return theme.Colors.Surface;
                case EColorPalettes.OnSurface:
                    return theme.Colors.OnSurface;
                case EColorPalettes.Error:
                    return theme.Colors.Error;
                case EColorPalettes.OnError:
                    return theme.Colors.OnError;
                case EColorPalettes.Success:
                    return theme.Colors.Success;
                case EColorPalettes.OnSuccess:
                    return theme.Colors.OnSuccess;
                case EColorPalettes.Info:
                    return theme.Colors.Info;
                case EColorPalettes.OnInfo:
                    return theme.Colors.OnInfo;

                case EColorPalettes.None:
                    return null;

                // Reached only by an integer cast to the enum that matches no named member, since
                // every named member has a case above.
                default:
                    throw new Exception("Unsupported color palette!");
            }
        }

        /// <summary>
        /// Only the seven base colors have a case, so passing an On value such as OnPrimary falls
        /// to default and throws rather than returning null. For example, Error returns OnError,
        /// which is white with either type's default palette.
        /// </summary>
        public static Color? GetForeGroundColor(this IThemeData theme, EColorPalettes colorPalette)
        {
            switch (colorPalette)
            {
                case EColorPalettes.Primary:
                    return theme.Colors.OnPrimary;
                case EColorPalettes.Secondary:
                    return theme.Colors.OnSecondary;
                case EColorPalettes.Background:
                    return theme.Colors.OnBackground;
                case EColorPalettes.Surface:
                    return theme.Colors.OnSurface;
                case EColorPalettes.Error:
                    return theme.Colors.OnError;
                case EColorPalettes.Success:
                    return theme.Colors.OnSuccess;
                case EColorPalettes.Info:
                    return theme.Colors.OnInfo;

                case EColorPalettes.None:
                    return null;

                default:
                    throw new Exception("Unsupported color palette!");
            }
        }
    }
}
