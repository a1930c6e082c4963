namespace Elrenex.Core.Settings.Factor
{
    /// <summary>
    /// Something outside a settings asset that contributes a value to one of its fields.
    /// </summary>
    public interface ISettingFieldContribution<T>
    {
        T GetContributionFor(string fieldName);
    }
}
