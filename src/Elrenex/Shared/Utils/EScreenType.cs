/*
 * Lists the screen states used across the program, with NONE as the default value.
 */
namespace Elrenex.Shared.Utils
{
    /// <summary>
    /// 전역 사용
    /// </summary>
    public enum EScreenType
    {
        NONE,
        INTRO,
        LOGIN_PORTAL,
        SERVER,
        CLIENT,
        LOGIN,
        LOBBY,
        IN_GAME
    }
}
