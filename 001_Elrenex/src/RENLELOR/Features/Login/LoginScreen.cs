using TORREBEX.UI.Components;

namespace RENLELOR.Features.Login
{
    /// <summary>The sign-in screen; hidden once the game scene has loaded.</summary>
    public class LoginScreen : UIScreen
    {
    }
}
