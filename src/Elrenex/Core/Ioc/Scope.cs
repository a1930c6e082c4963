namespace Elrenex.Core.Ioc
{
    /// <summary>
    /// The named scopes a component can ask to be injected from with [Injectable].
    /// </summary>
    public enum Scope
    {
        ROOT,
        CLIENT_ROOT
    }
}
