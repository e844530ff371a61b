using UnityEngine;
using UnityEngine.SceneManagement;
public class MenuMaster : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The game scene locks and hides the cursor, so it is released here for the menu buttons.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void startGame()
    {
        // Build index 1 is the game scene, and 0 is this menu.
        SceneManager.LoadScene(1);
    }
    public void quitGame()
    {
        Application.Quit();
    }
    public void settings()
    {

    }
}
