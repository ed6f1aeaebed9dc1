/*
 * Keeps one persistent manager that other components reach through the static Manager property and
 * register themselves on in their Start methods. It switches between the named scenes, and on each
 * load of the Game scene it caches the player's rigidbody transform and resets the enemy count.
 * StartGame goes through the loading screen, while Restart loads the Game scene directly.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{

    [field: SerializeField]
    public static GameManager Manager { get; set; }
    [field: SerializeField]
    public bool IsPaused { get; set; }
    [field: SerializeField]
    public PauseMenu PauseMenu { get; set; }
    [field: SerializeField]
    public SaveSystem SaveSystem { get; set; }
    [field: SerializeField]
    public MainMenu MainMenu { get; set; }
    [field: SerializeField]
    public PlayerController PlayerController { get; set; }
    [field: SerializeField]
    public Character Character { get; set; }
    [field: SerializeField]
    public SettingValues Settings { get; set; }
    [field: SerializeField]
    public SpawnManager SpawnManager { get; set; }
    [field: SerializeField]
    public LoadingScreen LoadingScreen { get; set; }
    [field: SerializeField]
    public GameOver GameOver { get; set; }
    [field: SerializeField]
    public Door Door { get; set; }
    [field: SerializeField]
    public CameraShake CameraShake { get; set; }
    [field: SerializeField]
    public int EnemyCounter { get; set; }

    [field: SerializeField]
    public Transform Transform { get; set; }

    private AudioSource source;


    /// <summary>
    /// The first instance becomes Manager and survives scene loads; any later copy destroys its own
    /// GameObject, so every reference stays on the first.
    /// </summary>
    private void Awake()
    {
        if (Manager == null)
        {
            Manager = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Game")
        {
            // PlayerController must already point at the new scene's controller here, since its RB
            // is read straight away.
            Transform = PlayerController.RB.transform;
            // Spiders of an earlier run went with its scene, so the count starts again.
            EnemyCounter = 0;
        }
    }

    /// <summary>
    /// Subscribed in OnEnable and removed in OnDisable, so a disabled or destroyed manager stops
    /// receiving scene loads.
    /// </summary>
    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void StartGame()
    {
        LoadingScreen.Loading();
    }

    public void Restart()
    {
        SceneManager.LoadScene("Game");
    }
    public void QuitGame()
    {
        Application.Quit();
    }

    public void Menu()
    {
        SceneManager.LoadScene("Main Menu");
    }

    public void Ending()
    {
        SceneManager.LoadScene("Ending");
    }

    public void GameOverScreen()
    {
        SceneManager.LoadScene("GameOver");
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
