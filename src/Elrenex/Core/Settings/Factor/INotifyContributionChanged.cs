using System;

namespace Elrenex.Core.Settings.Factor
{
    /// <summary>
    /// A contributor that tells the settings asset when its contribution changed.
    /// </summary>
    public interface INotifyContributionChanged
    {
        event Action OnContributionUpdated;
    }
}
