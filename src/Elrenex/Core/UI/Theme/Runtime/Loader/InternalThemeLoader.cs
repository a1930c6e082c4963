/*
 * Loads ThemeData assets through Unity's Resources API from a folder relative to a Resources
 * directory, with Themes as the default. Only ThemeData assets are found, so SerializableThemeData
 * themes never come from this loader.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrenex.Core.UI.Theme.Runtime.Data;
using UnityEngine;

namespace Elrenex.Core.UI.Theme.Runtime.Loader
{
    public class InternalThemeLoader : IThemeLoader
    {
        private string _resourcesPath;
        public InternalThemeLoader()
        {
            Path = "Themes";
        }

        public string Path
        {
            get => _resourcesPath;
            set
            {
                // A null value falls back to Themes, so Path is never null once the constructor
                // has run.
                _resourcesPath = value ?? "Themes";
            }
        }

        public IThemeData[] LoadAllThemes()
        {
            // Load all ThemeData assets from the configured Resources path
            return new List<IThemeData>(Resources.LoadAll<ThemeData>(_resourcesPath)).ToArray();
        }

        public IThemeData LoadThemeByName(string themeName)
        {
            // The name is joined after a slash without a file extension, for example Themes/Dark;
            // a missing asset logs a warning and null is returned, which callers must handle.
            ThemeData theme = Resources.Load<ThemeData>(_resourcesPath + "/" + themeName);
            if (theme == null)
                Debug.LogWarning($"Theme asset '{themeName}' not found in Resources/{_resourcesPath}.");
            return theme;
        }
    }
}
