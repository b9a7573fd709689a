using UnityEngine;
using UnityEngine.SceneManagement;

public class loadmenu : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Renaming LoadMainMenu silently breaks this string-based call.
        Invoke("LoadMainMenu", 5f) ;
    }
    void LoadMainMenu()
    {
        // Index 1 follows the scene order in Build Settings.
        SceneManager.LoadScene(1);
    }
}
