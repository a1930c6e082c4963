using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace Elrenex.Core.SceneLoader
{
    using Task = System.Threading.Tasks.Task; // 012's Elrenex.Core.Task namespace would take the name
    /// <summary>
    /// The client's own scene changes: the loading scene while a world connects, and the client
    /// scene again (its login) after logout. Each task ends when the scene has loaded.
    /// </summary>
    public static class ClientSceneLoader
    {
        public const string LoadingScene = "5_LOADING";
        public const string ClientScene = "1_CLIENT";

        public static Task OpenLoadingScene()
        {
            return Load(LoadingScene);
        }

        public static Task Logout()
        {
            return Load(ClientScene);
        }

        private static Task Load(string sceneName)
        {
            var done = new TaskCompletionSource<bool>();
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single).completed += _ => done.TrySetResult(true);
            return done.Task;
        }
    }
}
