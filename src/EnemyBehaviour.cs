/*
 * Drives a NavMesh enemy that chases the player and picks its behaviour each unpaused frame.
 * Update sends the agent to the GameManager's player transform and chooses Attack or Walk from
 * PlayerInRange, which a Detector sets. SetStates stops the running state coroutine before it
 * starts a new one. The player's hits come in through DamageTaken and cause a five-second
 * reaction. Death plays a clip, destroys the object and lowers the GameManager's enemy counter,
 * which SpawnManager raises.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class EnemyBehaviour : MonoBehaviour
{
    [SerializeField] private EnemyStats stats;
    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip clip;
    [SerializeField] private Animator animator; 

    enum States
    {
        Idle,
        Walk,
        Attack,
        DamageTaken,
        Die
    }

    /// <summary>
    /// Handle of the single running state coroutine.
    /// </summary>
    private Coroutine currentCoroutine;

    private Transform target;
    private NavMeshAgent agent;

    private float health;
    /// <summary>
    /// Seconds left before the next hit. Only Attack counts it down, so the count stops while the
    /// player is out of range or the game is paused.
    /// </summary>
    private float attackCooldown;
    private float damage;

    /// <summary>
    /// Set once by Die. From then on SetStates ignores every request, so nothing can interrupt the
    /// death.
    /// </summary>
    private bool isDying;
    /// <summary>
    /// False during a hit reaction. It blocks further damage and the Attack or Walk switch until a
    /// Walk or Attack state sets it back to true.
    /// </summary>
    private bool canBeDamaged = true;
    private bool cooldownActive;

    [SerializeField] public bool PlayerInRange { get; set; }

    private void Awake()
    {
        // The stats asset may be shared by many enemies. Health is copied into a field, so damage
        // to one enemy leaves the asset and the other enemies unchanged.
        agent = GetComponent<NavMeshAgent>();
        agent.speed = stats.speed;
        health = stats.health;
        damage = stats.damage; 
    }

    // Update is called once per frame
    void Update()
    {
        if(!GameManager.Manager.IsPaused)
        {
            agent.enabled = true;
            animator.enabled = true;
            target = GameManager.Manager.Transform;
            // The destination is reset every frame, so the agent follows the player as it moves.
            agent.destination = target.position;

            // Runs every frame, so the state coroutine restarts each frame; Attack keeps its
            // cooldown in fields so it survives the restart. A hit's reaction (canBeDamaged false)
            // is left to run its course.
            if (PlayerInRange && canBeDamaged)
            {
                SetStates(States.Attack);
            }
            else if (PlayerInRange == false && canBeDamaged)
            {
                SetStates(States.Walk);
            }

            // This check runs after the state choice. Die stops the coroutine that was just
            // started, and isDying then blocks all later switches.
            if (health <= 0f)
            {
                agent.enabled = false;
                SetStates(States.Die);
            }
        }
        else
        {
            agent.enabled = false;
            animator.enabled = false;
            // Idle stops the running state coroutine, so an attack doesn't go on while paused; a
            // hit's reaction goes on, as nothing would start it again on resume.
            if (canBeDamaged)
                SetStates(States.Idle);
        }
    }


    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private void SetStates(States state)
    {
        if (isDying)
            return;

        if (currentCoroutine != null)
            StopCoroutine(currentCoroutine);
        switch (state)
        {
            case States.Walk:
                canBeDamaged = true;
                currentCoroutine = StartCoroutine(Walk());
                break;
            case States.Attack:
                canBeDamaged = true;
                currentCoroutine = StartCoroutine(Attack());
                break;
            case States.DamageTaken:
                currentCoroutine = StartCoroutine(DamageTaken());
                break;
            case States.Die:
                currentCoroutine = StartCoroutine(Die());
                break;
            // Idle ends up here. The previous coroutine is already stopped, nothing new starts,
            // and currentCoroutine keeps the stopped handle.
            default:
                break;
        }
    }

    /// <summary>
    /// With the default 150 health and hits of 50, the third accepted hit brings health to 0. Hits
    /// that land during a reaction are ignored.
    /// </summary>
    public void DamageTaken(float damage)
    {
        if (canBeDamaged)
        {
            canBeDamaged = false;
            // The agent stops for the hit, but Update turns it back on at the next unpaused frame.
            agent.enabled = false;
            health -= damage;
            SetStates(States.DamageTaken);
        }
    }

    private IEnumerator Walk()
    {
        animator.SetBool("IsWalking", true);
        animator.SetBool("IsAttacking", false);
        agent.enabled = true;
        // Walk only sets the animator flags and ends after one frame; Update restarting it each
        // frame keeps them applied.
        yield return null;
    }

    private IEnumerator DamageTaken()
    {
        animator.SetBool("IsWalking", false);
        animator.SetTrigger("TakenDamage");
        // After five seconds Walk makes the enemy damageable again. If the player is in range, the
        // next Update switches to Attack.
        yield return new WaitForSeconds(5f);
        SetStates(States.Walk);

    }

    private IEnumerator Attack()
    {
        // The loop ends when the player leaves range, and Update then chooses Walk.
        while (PlayerInRange)
        {
            if (cooldownActive == false)
            {
                // The first frame in range hits at once if no cooldown is pending. After that, at
                // 60 fps the 2 s count takes about 120 frames, one more frame clears the flag, and
                // the frame after that hits again.
                GameManager.Manager.Character.DamageTaken(damage);
                cooldownActive = true;
                attackCooldown = 2f;

                animator.SetBool("IsAttacking", true); 
                animator.SetBool("IsWalking", false);
            }
            else if (attackCooldown <= 0f)
            {
                cooldownActive = false;
            }
            else
            {
                attackCooldown -= Time.deltaTime;
            }

            // Waits for the next frame, where Update restarts the attack, so the body runs once a
            // frame and the cooldown counts down once.
            yield return null;
        }

    }

    private IEnumerator Die()
    {
        isDying = true;

        source.PlayOneShot(clip);
        animator.SetTrigger("Death");

        // 1.5 s lets the death animation and sound play before the object is removed.
        yield return new WaitForSeconds(1.5f);

        // Destroy takes effect at the end of the frame, so the counter decrement below still runs.
        Destroy(gameObject);
        GameManager.Manager.EnemyCounter -= 1;
    }

   
}
