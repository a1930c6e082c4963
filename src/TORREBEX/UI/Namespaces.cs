// Namespaces the client's UI files import but nothing in them uses yet.
namespace TORREBEX.UI
{
}
