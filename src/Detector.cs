/*
 * Trigger volume that sets the linked enemy's PlayerInRange while a Player-tagged collider is
 * inside.
 */
using UnityEngine;

public class Detector : MonoBehaviour
{
    [SerializeField] private EnemyBehaviour behaviour;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
            behaviour.PlayerInRange = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
            behaviour.PlayerInRange = false;
    }
}
