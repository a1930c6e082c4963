/*
 * Loads, on startup, the scene chosen by the serialized game mode, replacing every open scene,
 * including the one holding this loader.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elrenex.Core.SceneLoader
{
    public class GameModeSceneLoader : MonoBehaviour
    {
        [Header("SELECT TYPE SCENE TO LOAD !!!")]
        [SerializeField] private GameModes _gameMode;

        private void Awake()
        {
            LoadSceneByGameMode();
        }

        private void LoadSceneByGameMode()
        {
            string sceneName = string.Empty;
            // Only CLIENT and SERVER have cases, so any other value leaves sceneName empty.
            switch (_gameMode)
            {
                case GameModes.CLIENT: sceneName = "1_CLIENT"; break;
                case GameModes.SERVER: sceneName = "0_SERVER"; break;
            }
            
            SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
        }
    }

    /// <summary>
    /// Each value selects one of the two hard-coded scene names above.
    /// </summary>
    public enum GameModes
    {
        CLIENT,
        SERVER
    }
}
