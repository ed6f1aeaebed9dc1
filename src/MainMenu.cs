/*
 * Main menu buttons that forward to the GameManager, plus a volume slider.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Windows;
using Image = UnityEngine.UI.Image;

public class MainMenu : MonoBehaviour
{
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private AudioSource audioSource;


    private void Start()
    {
        GameManager.Manager.MainMenu = this;
    }

    public void StartGame()
    {
        GameManager.Manager.StartGame();
    }

    public void QuitGame()
    {
        GameManager.Manager.QuitGame();
    }

    public void SaveSetting()
    {
        // Scales the slider by 0.01, so a value of 75 gives a volume of 0.75, kept in static
        // settings that outlast the menu scene.
        SettingValues.AudioVolume = slider.value * .01f;
        audioSource.volume = SettingValues.AudioVolume;
    }
}
