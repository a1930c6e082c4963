// Namespaces the code imports that hold none of its types here.
namespace Elrenex.Core.API { }
