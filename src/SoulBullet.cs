/*
 * Moves a projectile toward a target after Instanciate places and aims it, then destroys it five
 * seconds later.
 */
using UnityEngine;

public class SoulBullet : MonoBehaviour
{
    [SerializeField] 
    private Rigidbody body;
    private float speed = 5f;

    private bool isInstanciated;
    private float lifetime;

    public void Instanciate(Transform origin, Vector3 targetPos)
    {
        transform.position = origin.position;
        transform.LookAt(targetPos, Vector3.up);
        isInstanciated = true;
        lifetime = 0f;
    }
    
    private void FixedUpdate()
    {
        if(!isInstanciated) return;
        lifetime += Time.deltaTime;
        // An impulse every physics step keeps accelerating the bullet along its facing rather than
        // holding a fixed speed.
        body.AddForce(transform.forward * speed, ForceMode.Impulse);
        if (lifetime >= 5f)
        {
            Destroy(gameObject);
        }
    }
}
