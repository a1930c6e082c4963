// What the event panels name that is defined nowhere else: the show-all callback, the category
// row's data, and the namespaces their usings import.
namespace RENLELOR.Features.MainMenu.Scroller
{
    public delegate void ShowAllDelegate(string categoryName);
}

namespace TORREBEX.UI.Features.MainMenu.Datas
{
    public class EventCategoryGridData
    {
    }
}

namespace RENLELOR.Datas { }
namespace RENLELOR.Features.Datas { }
namespace RENLELOR.Features.MainMenu.Controllers { }
namespace RENLELOR.Features.MainMenu.Datas { }
namespace TORREBEX.UI.Features.Popups { }
namespace Elrenex.Core.Net.Rest { }
namespace Elrenex.Core.ElrenexApiSdk.Api { }
namespace Elrenex.Service.Feed { }
namespace Elrenex.Shared.Datas.Event { }
