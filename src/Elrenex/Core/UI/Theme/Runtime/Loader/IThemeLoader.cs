/*
 * Contract for finding themes under a settable path, either all at once or by name.
 */
using Elrenex.Core.UI.Theme.Runtime.Data;

namespace Elrenex.Core.UI.Theme.Runtime.Loader
{
    public interface IThemeLoader
    {
        string Path { get; set; }
        IThemeData[] LoadAllThemes();
        IThemeData LoadThemeByName(string themeName);
    }
}
