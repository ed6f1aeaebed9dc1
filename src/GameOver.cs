/*
 * Buttons on the game-over screen forward to the GameManager; Start frees and shows the cursor so
 * they can be clicked.
 */
using UnityEngine;

public class GameOver : MonoBehaviour
{
    private void Start()
    {
        GameManager.Manager.GameOver = this;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void Restart()
    {
        GameManager.Manager.Restart();
    }

    public void MainMenu()
    {
        GameManager.Manager.Menu();
    }

    public void Quit()
    {
        GameManager.Manager.QuitGame();
    }
}
