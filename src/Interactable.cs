/*
 * Pickup that shows an interact prompt in place of the crosshair while the player is inside its
 * trigger. When the interact action is performed in range, the pickup removes itself, restores the
 * crosshair, starts the enemy spawns and gives the player the key.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Interactable : MonoBehaviour, IInteractable
{
    [SerializeField] private CanvasGroup interactText;
    [SerializeField] private CanvasGroup crosshair;

    /// <summary>
    /// True only between the player's trigger enter and exit, and it gates Interact.
    /// </summary>
    private bool isInteractable;

    void Start()
    {
        // Only the prompt is hidden at start; the crosshair keeps the alpha it was given in the
        // scene.
        interactText.alpha = 0f;
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            interactText.alpha = 1f;
            crosshair.alpha = 0f;
            isInteractable = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;
        interactText.alpha = 0f;
        crosshair.alpha = 1f;
        isInteractable = false;
    }

    public void Interact(InputAction.CallbackContext context)
    {
        Debug.Log("First stage");
        // performed fires once the action completes, so one press triggers this once.
        if (context.performed && isInteractable)
        {
            Debug.Log("if");
            // Unity destroys the object at the end of the frame, so the lines below still run.
            Destroy(gameObject);
            interactText.alpha = 0f;
            crosshair.alpha = 1f;
            GameManager.Manager.SpawnManager.SpawnEnemies();
            // With the key held, PlayerController opens the door once the spawned enemies' counter
            // drops to zero.
            GameManager.Manager.PlayerController.HasKey = true;
        }
    }
}
