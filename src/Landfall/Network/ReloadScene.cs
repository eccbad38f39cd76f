using UnityEngine;
using UnityEngine.SceneManagement;

namespace Landfall.Network
{
    public class ReloadScene : MonoBehaviour
    {
        private const int MENU_SCENE_BUILD_INDEX = 0;

        /// <summary>
        /// Loads the active scene again, which resets everything it holds.
        /// </summary>
        public void Reload()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        public static void LoadMenuSceneNow()
        {
            SceneManager.LoadScene(MENU_SCENE_BUILD_INDEX);
        }
    }
}
