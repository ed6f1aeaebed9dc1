/*
 * Tracks the player's health and shows each hit on screen. Awake registers this object with the
 * GameManager and copies health and damage from the PlayerStats asset; enemies then call
 * DamageTaken. Each hit lowers health, plays a sound, refreshes the bar, may start a camera shake
 * and restarts a vignette fade. Update writes the position back into the stats asset and calls the
 * game-over screen once health reaches zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class Character : MonoBehaviour
{
    [SerializeField] private Image healthBar;
    [SerializeField] private VolumeProfile prof;
    [SerializeField] private AudioSource audio;
    [SerializeField] private AudioClip clip;

    /// <summary>
    /// The vignette override fetched from the volume profile in Awake.
    /// </summary>
    private Vignette vignette;
    /// <summary>
    /// Handle of the running fade, so that a new hit can stop it and restart it from full
    /// intensity.
    /// </summary>
    private Coroutine current;

    [field: SerializeField] public PlayerStats Stats { get; set; }

    [field: SerializeField] public float Health { get; set; }

    private float maxHealth;

    [field: SerializeField] public float Damage { get; set; }

    [field: SerializeField] public bool IsShaking { get; set; } = false;

    private void Awake()
    {
        GameManager.Manager.Character = this;
        Health = Stats.health;
        // maxHealth stays at the starting value and is the denominator for the health bar.
        maxHealth = Stats.health;
        Damage = Stats.damage;

        if (prof.TryGet(out vignette))
        {
            vignette.intensity.value = 0f;
        }
    }

    private void Update()
    {
        // The position goes into the shared PlayerStats asset every frame.
        Stats.currentPosition = gameObject.transform.position;

        if(Health <= 0f)
            GameManager.Manager.GameOverScreen();
    }

    public void DamageTaken(float damage)
    {
        Health -= damage;
        audio.PlayOneShot(clip);
        UpdateHealthBar();

        // A shake only starts while IsShaking is false, and this class never sets it back to
        // false.
        if (IsShaking == false)
        { 
            IsShaking = true;
            GameManager.Manager.CameraShake.Shake();
        }

        if(current != null)
            StopCoroutine(current);

        current = StartCoroutine(VignetteFade());
    }

    public void UpdateHealthBar()
    {
        // For example, 25 health of 100 fills a quarter of the bar, and negative health clamps to
        // an empty bar.
        healthBar.fillAmount = Mathf.Clamp(Health / maxHealth, 0f, 1f);
    }

    private IEnumerator VignetteFade()
    {
        // t grows by frame time, so the fade takes about one second; at t = 0.5 the intensity is
        // 0.5.
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            vignette.intensity.value = Mathf.Lerp(1f,0f,t);
            yield return new WaitForEndOfFrame();
        }
        // Lerp(1, 0, 1) is 0, so the vignette always ends fully off.
        vignette.intensity.value = Mathf.Lerp(1f, 0f, 1f);
    }
}
