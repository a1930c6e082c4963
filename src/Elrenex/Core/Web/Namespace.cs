// Named by the XR viewers' usings; none of its types are in this code.
namespace Elrenex.Core.Web
{
}
