// Namespaces the avatar service files import but nothing in them uses yet.
namespace Elrenex.Service.Types
{
}

namespace Elrenex.Service.Avatar.Models
{
}

namespace Elrenex.Service.Infrastructure.Models
{
}
