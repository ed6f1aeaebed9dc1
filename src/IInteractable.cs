/*
 * Contract for objects that respond to an input action callback.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public interface IInteractable
{
    void Interact(InputAction.CallbackContext context);
}
