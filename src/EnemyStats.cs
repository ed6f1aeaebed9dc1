/*
 * Asset holding an enemy's starting health, damage and movement speed.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "EnemyStats")]
public class EnemyStats : ScriptableObject
{
    public float health = 150f;
    public float damage = 10f;
    public float speed = 4f;
}
