using TORREBEX.UI.Components;

namespace RENLELOR.Features.Loading
{
    /// <summary>Shown while the client waits (its data is the message shown).</summary>
    public class LoadingScreen : UIScreen
    {
    }

    /// <summary>Shown while a world connects and loads.</summary>
    public class LoadingWorldProgressScreen : UIScreen
    {
    }
}
