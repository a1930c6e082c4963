// The networked component behaviours are not part of this code; the data classes import the namespace.
namespace Elrenex.Features.Server.Sync.Comp
{
}
