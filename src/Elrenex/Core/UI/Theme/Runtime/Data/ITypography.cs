/*
 * Read-only contract for a TextMeshPro font asset and seven integer font sizes, Xxs to Xxl.
 */
using TMPro;

namespace Elrenex.Core.UI.Theme.Runtime.Data
{
    public interface ITypography
    {
        TMP_FontAsset FontFamily { get; }
        int Xxs { get; }
        int Xs { get; }
        int Sm { get; }
        int Md { get; }
        int Lg { get; }
        int Xl { get; }
        int Xxl { get; }
    }
}
