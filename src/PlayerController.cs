/*
 * Moves and turns a Rigidbody player relative to the camera, and handles fire, dash and door
 * opening. Awake registers this object with the GameManager and locks the cursor. The Move
 * callback stores stick input, and Update turns it into velocity. Fire casts a ray from a child
 * object, damages an Enemy-tagged target and launches a bullet toward the hit point. Dash moves
 * the transform along a short path with a cooldown. LateUpdate caches the ray origin and opens the
 * gate once the key is held and no enemies remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody))]
public class PlayerController : MonoBehaviour
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject rayCaster;
    [SerializeField] private GameObject rayDir;
    [SerializeField] private GameObject soulParticle;
    [SerializeField] private Transform instanciation;
    [SerializeField] private PlayerStats stats;

    private Vector3 moveInput = Vector3.zero;
    private Vector3 rayOrigin = Vector3.zero;
    /// <summary>
    /// Filled by CastRay and read by Fire right after it, for the bullet's target point.
    /// </summary>
    private RaycastHit hit;
    private bool canDash = true;
    private float health;
    private float damage;
    float rotationSpeed = 6f;
    float rayRange = 2000f;
    /// <summary>
    /// Seconds after a dash ends before another dash can start.
    /// </summary>
    float dashCooldown = 4f;
    float dashDistance = 4f;
    float speed = 3f;
    float dashSpeed = 5f;

    [field: SerializeField] public Rigidbody RB { get; set; }

    [field: SerializeField] public bool HasKey { get; set; } = false;

    [field: SerializeField] public PlayerInput Action { get; set; }

    [field: SerializeField] public PlayerStats Stats { get; set; }

    private void Awake()
    {
        GameManager.Manager.PlayerController = this;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        RB = GetComponent<Rigidbody>();
        Action = GetComponent<PlayerInput>();
        // Damage comes from the Stats property, which must be assigned in the inspector before
        // Awake runs.
        damage = Stats.damage;
    }


    private void Update()
    {
        if(!GameManager.Manager.IsPaused)
        {
            // Only x and z are scaled by speed; y keeps the body's current vertical velocity, so
            // gravity goes on acting.
            Vector3 velocity = new Vector3(moveInput.x * speed, RB.velocity.y, moveInput.z * speed);
            // The movement is rotated by the camera's yaw, so pushing forward moves toward where
            // the camera faces.
            velocity = Quaternion.AngleAxis(cam.transform.eulerAngles.y, Vector3.up) * velocity;
            RB.velocity = velocity;
            Quaternion lookRotation = Quaternion.Euler(0f, cam.transform.eulerAngles.y, 0f);
            // At 60 fps the factor is 0.1, so each frame the body turns through a tenth of the
            // remaining angle.
            transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, rotationSpeed * Time.deltaTime);
        }
    }

    private void LateUpdate()
    {
        rayOrigin = rayCaster.transform.position;

        // This is checked every frame, so OpenGate is called again each frame while the condition
        // holds.
        if(HasKey && GameManager.Manager.EnemyCounter <= 0)
            GameManager.Manager.Door.OpenGate(HasKey);
    }

    public void Move(InputAction.CallbackContext context)
    {
        if(!GameManager.Manager.IsPaused)
        {
            var input = context.ReadValue<Vector2>();
            // x and z come from the stick; y keeps the current fall speed for Dash.
            moveInput = new Vector3(input.x, RB.velocity.y, input.y);
        }
    }

    public void Fire(InputAction.CallbackContext context)
    {
        if (context.performed && !GameManager.Manager.IsPaused)
        {
            CastRay();
            Instantiate(soulParticle).GetComponent<SoulBullet>().Instanciate(instanciation, hit.point);
        }
    }

    public void Dash(InputAction.CallbackContext context)
    {
        // started fires once per press; canDash blocks a new dash until the running one ends and
        // its cooldown has passed.
        if (context.started && canDash == true)
        {
            // Only x and z are scaled. Normalizing makes the distance independent of stick
            // strength: input (1, 0) with no fall speed gives (5, 0, 0), which becomes (1, 0, 0)
            // and moves the player 4 units.
            Vector3 velocity = new Vector3(moveInput.x * dashSpeed, moveInput.y, moveInput.z * dashSpeed);
            // Unlike Move, the dash turns by the body's own yaw, not the camera's.
            velocity = Quaternion.AngleAxis(RB.transform.eulerAngles.y, Vector3.up) * velocity;
            StartCoroutine(Dashing(velocity.normalized));
        }
    }

    private void CastRay()
    {
        // The origin is the child's position cached in LateUpdate, and the direction is the
        // child's current forward.
        Ray ray = new(rayOrigin, rayCaster.transform.forward);

        if (Physics.Raycast(ray, out hit, rayRange))
        {
            if (hit.collider.CompareTag("Enemy"))
                hit.collider.gameObject.GetComponentInParent<EnemyBehaviour>().DamageTaken(damage);
        }
        else
            hit.point = ray.origin + ray.direction * rayRange;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.CompareTag("Ascension"))
            GameManager.Manager.Ending();
    }

    private IEnumerator Dashing(Vector3 direction)
    {
        Debug.Log("Dashing");
        canDash = false;
        Vector3 startPos = transform.position;
        // The end point is fixed at the start, so the dash covers the full distance even if the
        // player turns during it.
        Vector3 endPos = (transform.position + direction * dashDistance);

        for (float dashTime = 0.5f, t = 0; t <= dashTime; t += Time.deltaTime)
        {
            // The dash runs over 0.5 s; at t = 0.25 the player is halfway along it.
            transform.position = Vector3.Lerp(startPos, endPos, t / dashTime);
            yield return new WaitForEndOfFrame();
        }
        transform.position = endPos;
        // canDash comes back four seconds after the dash ends.
        yield return new WaitForSeconds(dashCooldown);
        canDash = true;

    }
}
