/*
 * Destroys the gate object once the player holds a key and the GameManager's enemy count is zero
 * or less.
 */
using UnityEngine;

public class Door : MonoBehaviour
{

    [SerializeField]
    private GameObject door;


    private void Start()
    {
        GameManager.Manager.Door = this;
    }

    public void OpenGate(bool hasKey)
    {
        if (hasKey && GameManager.Manager.EnemyCounter <= 0)
        {
            Destroy(door);
            
        }
    }
    
}
