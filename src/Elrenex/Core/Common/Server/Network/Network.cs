// The server network types are not part of this code; the namespace is imported by the API data.
namespace Elrenex.Core.Common.Server.Network
{
}
