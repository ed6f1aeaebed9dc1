/*
 * Loads the Game scene in the background and holds it until the player presses continue.
 * LoadingAsync fills the progress bar and text each frame and sets hasLoaded, which Update uses to
 * show the prompt and Continue requires before it activates the scene.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private Image progressBar;
    [SerializeField]
    private TextMeshProUGUI progress;
    [SerializeField]
    private TextMeshProUGUI continueText;

    private AsyncOperation async;

    private bool hasLoaded;

    private void Start()
    {
        GameManager.Manager.LoadingScreen = this;
        continueText.enabled = false;
    }

    private void Update()
    {
        if(hasLoaded)
            continueText.enabled = true;
    }

    public void Loading()
    {
        StartCoroutine(LoadingAsync());
    }

    private IEnumerator LoadingAsync()
    {
        async = SceneManager.LoadSceneAsync("Game");
        // With activation held back, Unity's load progress stops at 0.9 and isDone stays false
        // until Continue allows activation.
        async.allowSceneActivation = false;
        // Caps the loop at 100 frames once loading reached 0.9, so a slower load still sets
        // hasLoaded before the bar stops updating.
        int safety = 0;
        while (!async.isDone)
        {
            safety++;
            if(safety >= 100 && hasLoaded)
                break;
            // Rescales the 0 to 0.9 range to a full bar: progress 0.45 gives fill 0.5 and the text
            // "50 %".
            progressBar.fillAmount = Mathf.Clamp01(async.progress / .9f);
            progress.text = $"{progressBar.fillAmount * 100} %";
            if (async.progress >= .9f)
            {
                hasLoaded = true;
            } 
            yield return new WaitForEndOfFrame();
        }
            
    }

    public void Continue(InputAction.CallbackContext context)
    {
        if (hasLoaded && context.performed)
        {
            async.allowSceneActivation = true;
        }
    }
}
