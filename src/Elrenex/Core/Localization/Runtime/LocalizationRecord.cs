/*
 * Declares an empty public class that holds no data and has no behavior.
 */
namespace Elrenex.Core.Localization.Runtime
{
    public class LocalizationRecord
    {
    }
}
