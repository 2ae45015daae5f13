/*
 * Scene switching for menus and levels: load a scene by name, reload the active scene by name,
 * advance by build index, or quit the application.
 */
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
    /// Loads the scene whose build index follows the active scene's.
    /// </summary>
    public void LoadNextLevel()
    {
        int curIndex = 0;
        // If the active scene has build index 2, scene 3 loads next; curIndex stays 0 if no loaded
        // scene matches.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            if (SceneManager.GetSceneAt(i) == SceneManager.GetActiveScene())
                curIndex = SceneManager.GetSceneAt(i).buildIndex;
        }
        SceneManager.LoadScene(curIndex + 1);
    }
    public void RestartLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
