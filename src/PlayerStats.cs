/*
 * Asset holding player health and damage, plus a live position written each frame.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "CharacterStats")]
public class PlayerStats : ScriptableObject
{
    public float health;
    public float damage;
    public Vector3 currentPosition;
}
