/*
 * Spawns one random enemy prefab at each spawn point, one second apart, and counts each spawn in
 * the GameManager's enemy counter.
 */
using System.Collections;
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    [SerializeField] public GameObject[] spiderPrefab;
    [SerializeField] private Transform[] spawnPos;

    private void Awake() => GameManager.Manager.SpawnManager = this;

    public void SpawnEnemies() => StartCoroutine(SpawnEnemiesCoroutine());

    private IEnumerator SpawnEnemiesCoroutine()
    {
        foreach (Transform pos in spawnPos)
        {
            // The count rises before each spawn, and the first rise happens when SpawnEnemies is
            // called, so the gate cannot open between spawns.
            GameManager.Manager.EnemyCounter++;

            // The int overload of Random.Range excludes the upper bound, so any prefab in the
            // array can be chosen.
            Instantiate(spiderPrefab[UnityEngine.Random.Range(0,spiderPrefab.Length)], pos.position, pos.rotation);
            yield return new WaitForSeconds(1f);
        }
    }
}
