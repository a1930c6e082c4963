/*
 * Read-only contract for seven float spacing steps, ordered from Xxs to Xxl.
 */
namespace Elrenex.Core.UI.Theme.Runtime.Data
{
    public interface ISpacing
    {
        float Xxs { get; }
        float Xs { get; }
        float Sm { get; }
        float Md { get; }
        float Lg { get; }
        float Xl { get; }
        float Xxl { get; }
    }
}
