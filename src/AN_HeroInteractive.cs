/*
 * Inspector flags for red and blue keys and a child transform for plug following.
 */
using UnityEngine;

public class AN_HeroInteractive : MonoBehaviour
{
    [Tooltip("Are you have any key?")]
    public bool RedKey;
    [Tooltip("Are you have any key?")]
    public bool BlueKey;
    [Tooltip("Child empty object for plug following")]
    public Transform GoalPosition;
}
