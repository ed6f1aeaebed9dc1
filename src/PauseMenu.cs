/*
 * Toggles a pause state for the player and handles the pause menu's buttons, including saving and
 * loading player stats. Pausing switches input to the UI map, shows the menu, hides the crosshair
 * and health bar, disables the virtual camera, freezes the rigidbody and frees the cursor; Resume
 * reverses each step and restores the constraints stored at Start. GameManager.IsPaused records
 * the state, and Pause and Resume check it first so repeated calls do nothing.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{

    [SerializeField]
    private CanvasGroup group;
    [SerializeField]
    private CanvasGroup healthBar;
    [SerializeField]
    private GameObject crosshair;
    [SerializeField]
    private Rigidbody body;
    [SerializeField]
    private CinemachineVirtualCamera virtualCamera;
    [SerializeField]
    private Button exit;
    [SerializeField]
    private Button main;
    [SerializeField]
    private Button save;
    [SerializeField]
    private Button load;
    [SerializeField]
    private PlayerStats playerStats;

    private RigidbodyConstraints constraints;

    private void Start()
    {
        GameManager.Manager.PauseMenu = this;
        // Keeps the scene's original constraints so Resume can restore them after Pause overwrites
        // them.
        constraints = body.constraints;
        GameManager.Manager.IsPaused = false;
    }

    /// <summary>
    /// Compares the pressed button against each serialized one by reference; the checks are
    /// independent, so a button matching several fields runs each action.
    /// </summary>
    public void ButtonPress(Button button)
    {
        if (button == exit)
        {
            GameManager.Manager.QuitGame();
        }
        if(button == main)
            GameManager.Manager.Menu();

        if (button == save)
        {
            SaveGame();
        }

        if (button == load)
        {
            // Applies the save to the live player and character only, leaving the playerStats
            // object unchanged, unlike LoadGame.
            PlayerStats data = SaveSystem.Load();
            if (data != null)
            {
                GameManager.Manager.PlayerController.transform.position = data.currentPosition;
                GameManager.Manager.Character.Health = data.health;
                GameManager.Manager.Character.Damage = data.damage;
            }
        }



    }
    
    public void OnPause(InputAction.CallbackContext context)
    {
        // Acts only in the started phase, so one key press toggles once rather than again on
        // performed or canceled.
        if (context.started)
        {
            if(!GameManager.Manager.IsPaused)
                Pause();
            else
                Resume();
        }
    }
    

    public void Pause()
    {
        if (!GameManager.Manager.IsPaused && GameManager.Manager != null)
        {
            GameManager.Manager.PlayerController.Action.SwitchCurrentActionMap("UI");
            crosshair.SetActive(false);
            // Alpha goes up by 1 here and down by 1 in Resume, with the health bar doing the
            // opposite.
            group.alpha++;
            group.interactable = true;
            group.blocksRaycasts = true;
            virtualCamera.enabled = false;
            healthBar.alpha -= 1;
            // Kinematic, with only Z rotation frozen, the body stops responding to physics while
            // paused.
            body.isKinematic = true;
            body.constraints = RigidbodyConstraints.FreezeRotationZ;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.Confined;
            GameManager.Manager.IsPaused = true;
        }
    }
    
    public void Resume()
    {
        if (GameManager.Manager.IsPaused && GameManager.Manager != null)
        {
            GameManager.Manager.PlayerController.Action.SwitchCurrentActionMap("Player");
            crosshair.SetActive(true);
            group.alpha--;
            group.interactable = false;
            group.blocksRaycasts = false;
            virtualCamera.enabled = true;
            healthBar.alpha += 1;
            body.constraints = constraints;
            body.isKinematic = false;
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            GameManager.Manager.IsPaused = false;
        }
    }

    public void SaveGame()
    {
        // The asset only seeds health and damage, so the character's current values are saved.
        SaveSystem.Save(new PlayerStats
        {
            currentPosition = playerStats.currentPosition,
            health = GameManager.Manager.Character.Health,
            damage = GameManager.Manager.Character.Damage,
        });
    }

    public void LoadGame()
    {
        PlayerStats data = SaveSystem.Load();
        if (data == null)
            return;
        playerStats.health = data.health;
        playerStats.damage = data.damage;
        playerStats.currentPosition = data.currentPosition;
        // The asset is updated first and the live objects are then set from it, so a later
        // SaveGame writes this loaded position.
        GameManager.Manager.PlayerController.transform.position = playerStats.currentPosition;
        GameManager.Manager.Character.Health = playerStats.health;
        GameManager.Manager.Character.Damage = playerStats.damage;
    }
}
