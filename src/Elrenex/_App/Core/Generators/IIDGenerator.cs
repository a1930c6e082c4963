/*
 * Contract for components that hand out string identifiers one at a time.
 */
namespace Elrenex._App.Core.Generators
{
    public interface IIDGenerator
    {
        string NextSeq();
    }
}
