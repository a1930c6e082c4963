/*
 * Checks the two shipped themes that InternalThemeLoader reads once the client scenes and host are
 * booted. It covers the Dark theme's name and palette colours, a null colour for the None slot,
 * and an exception for a foreground the theme lacks. It also checks that a missing theme gives
 * null plus a warning naming the Resources/Themes folder.
 */
using System;
using Elrenex.Core.UI.Theme.Runtime.Data;
using Elrenex.Core.UI.Theme.Runtime.Loader;
using Elrenex.Examples.ClientHost;
using Elrenex.Features.Client;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Settings
{
    public class ThemeTests
    {
        [Fact]
        public void Shipped_themes_load_from_resources_and_resolve_palette_slots()
        {
            // Scenes are registered before Boot, which is then given the client scene and the
            // assembly that holds ClientRootLifetimeScope.
            ClientScenes.Register();
            UnityHost.Boot(ClientScenes.Client, typeof(ClientRootLifetimeScope).Assembly);
            var loader = new InternalThemeLoader();

            Assert.Equal(2, loader.LoadAllThemes().Length);
            IThemeData dark = loader.LoadThemeByName("Dark");
            Assert.Equal("Dark", dark.ThemeName);
            Assert.Equal(new Color(0.07f, 0.07f, 0.09f, 1f), dark.GetColor(EColorPalettes.Background));
            Assert.Equal(Color.white, dark.GetForeGroundColor(EColorPalettes.Background));
            Assert.Equal((Color)new Color32(59, 130, 246, 255), dark.GetColor(EColorPalettes.Primary));
            Assert.Null(dark.GetColor(EColorPalettes.None));
            Assert.Throws<Exception>(() => dark.GetForeGroundColor(EColorPalettes.OnPrimary));

            Assert.Null(loader.LoadThemeByName("Sepia"));
            Assert.Contains(UnityHost.Logs, log => log.Type == LogType.Warning && log.Message == "Theme asset 'Sepia' not found in Resources/Themes.");
        }
    }
}
