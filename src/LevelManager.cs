using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour {

    public void LoadLevel(string name)
    {
        SceneManager.LoadScene(name);
    }

    public void QuitRequest()
    {
        Application.Quit();
    }

    /// <summary>
    /// Loads the build index after the active scene's position among loaded scenes, not its build
    /// index; with one loaded scene that is always 1.
    /// </summary>
    public void LoadNextLevel()
    {
        int curIndex = 0; ;
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            if (SceneManager.GetSceneAt(i) == SceneManager.GetActiveScene())
                curIndex = i;
        }
        SceneManager.LoadScene(curIndex + 1);
    }
    public void RestartLevel()
    {
        // Reloads by name, which resets all scene state.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
