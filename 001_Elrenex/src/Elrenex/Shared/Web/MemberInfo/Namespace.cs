// Named by the XR viewers' usings; nothing of it is in the first commit.
namespace Elrenex.Shared.Web.MemberInfo
{
}
