/*
 * Runs every non-player entity from one component whose behaviour branches on the entityName
 * string. Update moves, steers and turns an entity each frame once an EntityLoader trigger has set
 * loaded. The collision and trigger callbacks handle stomps, player damage, projectile hits and
 * reversals between entities, and Die, Kill, Freeze and DieAfterTime take an entity out of play.
 * The metadata array holds per-kind state whose meaning depends on the name.
 * GameManager.allowEntityMovement pauses motion and animation, and DropTimers feeds time back into
 * the shared GameManager.timer in the infinity mode.
 */
using System.Collections;
using UnityEngine;

public class EntityController : MonoBehaviour
{
    /// <summary>
    /// The name of the entity (determines behavior, not sprites).
    /// </summary>
    [Tooltip("The name of the entity (determines behavior, not sprites).")] public string entityName;
    /// <summary>
    /// The visual size of the entity (used when getting frozen state size).
    /// </summary>
    [Tooltip("The visual size of the entity (used when getting frozen state size).")] public Vector2 spriteSize = new Vector2(1f, 1f);
    /// <summary>
    /// Signed horizontal speed whose sign is the travel direction; for Bullet it is the speed along
    /// the facing angle instead.
    /// </summary>
    public float vel;
    /// <summary>
    /// Vertical speed set when resting on top of a layer 6 object; 0 turns the bounce off.
    /// </summary>
    public float bVel;
    /// <summary>
    /// Per-kind state. Koopa and Shell use [0] as a per-frame countdown. Goombuf uses [0] as a
    /// seconds timer, [1] as its phase (0 idle, -1 alerted, 1 attacking) and [2] as its attack
    /// speed multiplier. Bullet uses [0] as spin in degrees per second, with 0 meaning homing.
    /// Powerup uses [0] as the powerup id, Iceball counts ground contacts in [2], and player
    /// projectiles compare [1] with the owner's powerup.
    /// </summary>
    public float[] metadata;
    /// <summary>
    /// [0] is the prefab spawned by this kind (hammer, shell, effect), or the owning player for
    /// player projectiles; an Iceball's [1] is the frozen-block prefab handed to Freeze.
    /// </summary>
    public GameObject[] references;
    /// <summary>
    /// [0] is cast leftward and [1] rightward to find walls, and [2] is cast downward to find
    /// ledges.
    /// </summary>
    public Transform[] wallCheck;
    /// <summary>
    /// If the entity is immune to the player fireballs.
    /// </summary>
    [Tooltip("If the entity is immune to the player fireballs.")] public bool immuneToFire;
    /// <summary>
    /// If the entity visually flips when touching a wall.
    /// </summary>
    [Tooltip("If the entity visually flips when touching a wall.")] public bool flip = true;
    /// <summary>
    /// If the entity dies instanly when touching an iceball. If this is false, they will be frozen instead.
    /// </summary>
    [Tooltip("If the entity dies instanly when touching an iceball. If this is false, they will be frozen instead.")] public bool dieWhenFrozen;
    /// <summary>
    /// The time replensished when killed during special gamemodes.
    /// </summary>
    [Tooltip("The time replensished when killed during special gamemodes.")] public float timeDrop = 2f;
    [HideInInspector] public bool alive = true;

    public LayerMask groundMask;
    private Rigidbody2D rb;
    private Animator animator;
    /// <summary>
    /// Counts Update frames, not seconds, while alive and loaded; it drives the Bro's 50-frame
    /// turnaround, the Hammer launch and the Koopa's 10-frame grace before it can be stomped.
    /// </summary>
    private int lifetime;
    private bool loaded;
    /// <summary>
    /// Toggled each frame so the two wall raycasts only run on every other frame.
    /// </summary>
    private bool promptFlip;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        // The throwing coroutine restarts itself, so one call here keeps a Bro throwing for its
        // whole life.
        if (entityName == "Bro") { StartCoroutine(BrosController()); }
    }

    // Update is called once per frame
    void Update()
    {
        // Fuzzy and anything with a MovingObjects component skip this whole method.
        if (entityName != "Fuzzy" && GetComponent<MovingObjects>() == null)
        {
            if (alive && loaded)
            {
                lifetime++;
                if (rb != null)
                {
                    if (GameManager.allowEntityMovement)
                    {
                        // Set every frame so that a pause, which applies FreezeAll, is undone as
                        // soon as movement is allowed again.
                        EnableMovement(true);
                        if (entityName == "Bullet") //spin compensation because yes.
                        {
                            // Read before any turn is applied, so the velocity below uses the
                            // angle from the start of this frame.
                            Vector3 r = transform.rotation.eulerAngles;
                            if (metadata.Length > 0)
                            {
                                if (metadata[0] != 0f)
                                {
                                    // Constant spin; for example metadata[0] = 90 turns the bullet
                                    // 90 degrees per second.
                                    transform.rotation = Quaternion.Euler(r + new Vector3(0f, 0f, metadata[0] * Time.deltaTime));
                                }
                                else//aim bullet bill at player lol
                                {
                                    // Homing: the angle from the current velocity to the player's
                                    // offset is clamped to 1 degree per frame. An angle of 37
                                    // gives +1 this frame, while an angle of 0.4 is applied in
                                    // full.
                                    Vector3 d = GetClosestPlayer();
                                    d = new Vector3(d.x, d.y, 0f);
                                    float angle = Vector3.SignedAngle(rb.velocity, d, Vector3.forward);
                                    Debug.DrawRay(transform.position, d, Color.red);
                                    if (Mathf.Abs(angle) < 1f) { transform.rotation = Quaternion.Euler(r + new Vector3(0f, 0f, angle)); }
                                    else
                                    {
                                        if (angle < 0f) { transform.rotation = Quaternion.Euler(r + new Vector3(0f, 0f, -1f)); }
                                        else { transform.rotation = Quaternion.Euler(r + new Vector3(0f, 0f, 1f)); }
                                    }
                                }
                            }
                            // Converts the z angle from degrees to radians; with r.z = 90 and vel
                            // = 5 the velocity is about (0, 5).
                            rb.velocity = new Vector2(vel * Mathf.Cos(r.z * Mathf.PI / 180f), vel * Mathf.Sin(r.z * Mathf.PI / 180f));
                        }
                        else { rb.velocity = new Vector2(vel, rb.velocity.y); }
                        if (animator != null) { animator.enabled = true; }
                    }
                    else { EnableMovement(false); if (animator != null) { animator.enabled = false; } }
                }
                if (entityName == "Bro")
                {
                    // Paces back and forth by reversing every 50 counted frames, while the facing
                    // below follows the player independently.
                    if (lifetime % 50 == 0) { vel = -vel; }
                    Vector3 closestPlayer = GetClosestPlayer();
                    // closestPlayer is an offset, so its x sign tells which side the player is on;
                    // the Bro is flipped until its x scale is positive while the player is to its
                    // left and negative while the player is to its right.
                    if (closestPlayer.x <= 0f && transform.localScale.x < 0f) { Flip(); }
                    else if (closestPlayer.x >= 0f && transform.localScale.x > 0f) { Flip(); }
                }
                else if (wallCheck.Length > 0 && loaded)
                {
                    if (promptFlip)
                    {
                        // On a hit at the left probe, vel is forced positive, and Flip runs only
                        // if the entity was heading left. The block that was hit is triggered as
                        // well.
                        RaycastHit2D hit = Physics2D.Raycast(wallCheck[0].position, Vector3.left, 1f, groundMask);
                        if (hit.collider != null)
                        {
                            if (vel != Mathf.Abs(vel)) { Flip(); }
                            vel = Mathf.Abs(vel);
                            TriggerBlock(hit.collider.gameObject);
                        }
                        // Mirror of the left check: on a hit at the right probe, vel is forced
                        // negative.
                        hit = Physics2D.Raycast(wallCheck[1].position, Vector3.right, 1f, groundMask);
                        if (hit.collider != null)
                        {
                            if (vel != -Mathf.Abs(vel)) { Flip(); }
                            vel = -Mathf.Abs(vel);
                            TriggerBlock(hit.collider.gameObject);
                        }
                        promptFlip = false;
                    }
                    else { promptFlip = true; }
                }
                else
                {
                    // Without wall probes the toggle is held at false.
                    promptFlip = false;
                }
                // Only checked when vertical speed is near zero, so jumping or falling never
                // counts as walking off a ledge; no ground within 1.1 units below probe [2] turns
                // the entity around.
                if (wallCheck.Length > 2 && Mathf.Abs(rb.velocity.y) < 0.1f)//If not falling.
                {
                    RaycastHit2D hit = Physics2D.Raycast(wallCheck[2].position, Vector3.down, 1.1f, groundMask);
                    if (hit.collider == null)
                    {
                        Flip();
                        vel = -vel;
                    }
                }
                if (entityName == "Koopa") //turtle code
                {
                    // Recovery countdown in frames. While it is above zero the Koopa holds still
                    // horizontally, and a stomp sets it to 2000. The Animator reads the value as
                    // Recover.
                    metadata[0] -= 1f;
                    animator.SetFloat("Recover", metadata[0]);
                    if (metadata[0] > 0f) { rb.velocity = new Vector2(0f, rb.velocity.y); }
                }
                // A Shell can only be stomped once this countdown drops below zero (see
                // OnCollisionStay2D).
                if (entityName == "Shell") { metadata[0] -= 1f; }
                if (entityName == "Goombuf")//goombuf code
                {
                    // After an alert sets 0.6 s and phase -1, the Goombuf is pinned while the
                    // timer is positive. Once the timer falls below 0.05, phase 1 starts, vel is
                    // multiplied by metadata[2], and the timer is parked at -10 so that neither
                    // branch runs again. Flip undoes the multiplier.
                    metadata[0] -= Time.deltaTime;
                    if (metadata[0] < 0.05 && metadata[1] == -1f) { metadata[1] = 1f; vel *= metadata[2]; metadata[0] = -10f; }
                    else if (metadata[0] > 0f) { EnableMovement(false); }
                    animator.SetBool("Attack", metadata[1] == 1f);
                }
                // During the first two counted frames the hammer is given an upward speed of 14.5
                // together with its horizontal vel, producing a thrown arc.
                if (entityName == "Hammer" && lifetime < 3) { rb.velocity = new Vector2(vel, 14.5f); }
            }
            else if (alive && !loaded)
            {
                // An entity outside every EntityLoader is pinned in place until one reaches it.
                EnableMovement(false);
            }
        }
    }

    /// <summary>
    /// Called on wall hits, ledges and entity contacts, so it decides what turning around means for
    /// each kind.
    /// </summary>
    private void Flip()
    {
        // Projectiles are removed instead of turning.
        if (entityName == "Fireball" || entityName == "Iceball" || entityName == "BladeShuriken") { Kill(); }
        // Turning ends a Goombuf attack and divides back the speed boost applied in Update.
        if (entityName == "Goombuf" && metadata[1] == 1f)
        {
            metadata[1] = 0f;
            vel /= metadata[2];
        }
        // Mirrors the x scale and swaps the two probe references together, because Update always
        // casts [0] leftward and [1] rightward.
        if (flip) { Vector3 s = transform.localScale; s.x *= -1; transform.localScale = s; Transform wc = wallCheck[0]; wallCheck[0] = wallCheck[1]; wallCheck[1] = wc; }
    }

    private void TriggerBlock(GameObject b)
    {
        // Lets a block react to the entity touching it; objects without a BlockController are
        // ignored.
        if (b.GetComponent<BlockController>() != null) { b.GetComponent<BlockController>().Trigger(gameObject); }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        GameObject collisionObject = collision.gameObject;
        if (collisionObject.tag == "Player" && entityName == "Powerup" && alive)
        {
            // A pickup the player already has (the same id, or id 1 while the player's powerup is
            // above 1) still gives the bonus time.
            if (collisionObject.GetComponent<PlayerBehavior>().powerup == metadata[0] || (metadata[0] == 1f && collisionObject.GetComponent<PlayerBehavior>().powerup > 1)) { DropTimers(); }
            collisionObject.GetComponent<PlayerBehavior>().Powerup((int)metadata[0]);
            alive = false;
            Destroy(gameObject);
        }
        // Falling into a death barrier removes the entity at once.
        if (collisionObject.tag == "DeathBarrier") { StartCoroutine(DieAfterTime(0f)); }
        TriggerBlock(collisionObject);
    }

    /// <summary>
    /// Runs every physics step while contact lasts, so damage and stomp checks repeat until alive
    /// turns false or the colliders are removed. A stomp means the player is more than 0.25 above
    /// this entity's centre or falling faster than 1 unit per second.
    /// </summary>
    void OnCollisionStay2D(Collision2D collision)
    {
        if (alive)
        {
            GameObject collisionObject = collision.gameObject;
            if (collisionObject.tag == "Player")
            {
                // These kinds hurt the player on any contact, with no stomp test.
                if (entityName == "Spiny" || entityName == "Fuzzy") { collisionObject.GetComponent<PlayerBehavior>().TakeDamage(); } //takes away hitpoint
                if (entityName == "Bro")
                {
                    if (collisionObject.transform.position.y > transform.position.y + 0.25 || collisionObject.GetComponent<Rigidbody2D>().velocity.y < -1f)
                    {
                        EnableMovement(false);
                        FindObjectOfType<AudioManager>().PlaySound("Stomp");
                        collisionObject.GetComponent<PlayerBehavior>().Bounce(1f);
                        DropTimers();
                        Die();
                    }
                    else
                    {
                        collisionObject.GetComponent<PlayerBehavior>().TakeDamage();
                    }
                }
                if (entityName == "Goomba" || entityName == "Goombuf")
                {
                    if (collisionObject.transform.position.y > transform.position.y + 0.25 || collisionObject.GetComponent<Rigidbody2D>().velocity.y < -1f)
                    {
                        EnableMovement(false);
                        FindObjectOfType<AudioManager>().PlaySound("Stomp");
                        collisionObject.GetComponent<PlayerBehavior>().Bounce(1f);
                        DropTimers();
                        // The stomp animation plays first and the object is destroyed after 0.5 s;
                        // DieAfterTime clears alive at once, so the stomp cannot repeat.
                        animator.SetTrigger("Stomped");
                        StartCoroutine(DieAfterTime(0.5f));
                    }
                    else
                    {
                        collisionObject.GetComponent<PlayerBehavior>().TakeDamage();
                    }
                }
                if (entityName == "Bullet")
                {
                    if (collisionObject.transform.position.y > transform.position.y + 0.25 || collisionObject.GetComponent<Rigidbody2D>().velocity.y < -1f)
                    {
                        // A stomped Bullet is not destroyed. With vel at 0, gravity at 6 and its
                        // child collision objects removed, it falls out of play, and Update stops
                        // driving it because alive is false.
                        alive = false;
                        FindObjectOfType<AudioManager>().PlaySound("Stomp");
                        collisionObject.GetComponent<PlayerBehavior>().Bounce(1f);
                        rb.gravityScale = 6f;
                        vel = 0f;
                        Destroy(transform.Find("PlayerCollision").gameObject);
                        Destroy(transform.Find("EntityCollision").gameObject);
                        DropTimers();
                    }
                    else
                    {
                        collisionObject.GetComponent<PlayerBehavior>().TakeDamage();
                    }
                }
                // Ignores player contact during the first 10 counted frames.
                if (entityName == "Koopa" && lifetime > 10)
                {
                    // A walking Koopa (countdown below zero) can be stomped into its recovering
                    // state at 2000.
                    if (metadata[0] < 0f)
                    {
                        if (collisionObject.transform.position.y > transform.position.y + 0.25 || collisionObject.GetComponent<Rigidbody2D>().velocity.y < -1f)
                        {
                            collisionObject.GetComponent<PlayerBehavior>().Bounce(1f);
                            DropTimers();
                            FindObjectOfType<AudioManager>().PlaySound("Stomp");
                            animator.SetTrigger("Stomped");
                            metadata[0] = 2000f;
                        }
                        else
                        {
                            collisionObject.GetComponent<PlayerBehavior>().TakeDamage();
                        }
                    }
                    else if (metadata[0] < 1990f) { FindObjectOfType<AudioManager>().PlaySound("Knock"); GameObject entity = Instantiate(references[0], transform.position, Quaternion.identity); float vx = Mathf.Abs(entity.GetComponent<EntityController>().vel); entity.GetComponent<EntityController>().vel = (collisionObject.transform.position.x < transform.position.x) ? vx : -vx; alive = false; Destroy(gameObject); } //make koopa turtle a shell
                }
                if (entityName == "Paratroopa")
                {
                    if (collisionObject.transform.position.y > transform.position.y + 0.25 || collisionObject.GetComponent<Rigidbody2D>().velocity.y < -1f)
                    {
                        collisionObject.GetComponent<PlayerBehavior>().Bounce(1f);
                        FindObjectOfType<AudioManager>().PlaySound("Stomp");
                        GameObject entity = Instantiate(references[0], transform.position, Quaternion.identity);
                        // The spawned entity keeps this one's scale, and its speed is negated when
                        // this one was moving right.
                        if (vel > 0f) { entity.GetComponent<EntityController>().vel *= -1f; }
                        entity.transform.localScale = transform.localScale;
                        alive = false;
                        Destroy(gameObject);
                    }
                    else//damage player if you can't stomp on a paratroopa.
                    {
                        collisionObject.GetComponent<PlayerBehavior>().TakeDamage();
                    }
                }
                if (entityName == "Shell" && metadata[0] < 0f)
                {
                    if (collisionObject.transform.position.y > transform.position.y + 0.25 || collisionObject.GetComponent<Rigidbody2D>().velocity.y < -1f)
                    {
                        collisionObject.GetComponent<PlayerBehavior>().Bounce(1f);
                        FindObjectOfType<AudioManager>().PlaySound("Stomp");
                        GameObject entity = Instantiate(references[0], transform.position, transform.rotation);
                        // The replacement starts with metadata[0] = 2000, the value a stomp gives
                        // a Koopa.
                        entity.GetComponent<EntityController>().metadata[0] = 2000f;
                        alive = false;
                        Destroy(gameObject);
                    }
                    else//damage player if you can't stomp on a shell.
                    {
                        collisionObject.GetComponent<PlayerBehavior>().TakeDamage();
                    }
                }
            }
            // Two loaded entities that touch each turn away from the other, but only one that is
            // currently moving toward the other.
            if (collisionObject.tag == "Entity" && loaded && tag == "Entity")
            {
                if (transform.position.x > collisionObject.transform.position.x)
                {
                    if (vel < 0f) { Flip(); vel = -vel; }
                }
                else if (vel > 0f) { Flip(); vel = -vel; }
            }
            if (collisionObject.layer == 6)
            {
                // Bounces only off layer 6 objects below its position.
                if (bVel != 0f && collisionObject.transform.position.y < transform.position.y)
                {
                    rb.velocity = new Vector2(rb.velocity.x, bVel);
                }
                if (entityName == "Iceball")
                {
                    // Post-increment counts contact steps; starting from 0, the Iceball is removed
                    // on the third step.
                    if (metadata[2]++ > 1f) { Kill(); }
                }
            }
            if (collisionObject.tag == "KO" && loaded) { DropTimers(); Die(); }

            // Hit from below by a bumped block: an object is popped up at speed 2, while an entity
            // dies.
            if (collisionObject.tag == "BumpedBlock" && transform.position.y > collisionObject.transform.position.y + 0.9f)
            {
                if (tag == "Object") { rb.velocity = new Vector2(rb.velocity.x, 2f); }
                if (tag == "Entity") { DropTimers(); Die(); }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        GameObject collisionObject = collider.gameObject;
        if (collisionObject.tag == "Player" && tag == "EnemyProjectile") { collisionObject.GetComponent<PlayerBehavior>().TakeDamage(); }
        // Entering a loader enables Update's movement and all contact checks that require loaded.
        if (collisionObject.tag == "EntityLoader") { loaded = true; }
        // Only an idle Goombuf (timer below zero, phase 0) reacts. It spawns references[0], enters
        // phase -1 and starts the 0.6 s wind-up that Update turns into an attack.
        if (collisionObject.tag == "PlayerPoint" && entityName == "Goombuf" && metadata[0] < 0f && metadata[1] == 0f)
        {
            Instantiate(references[0], transform.position, transform.rotation);
            animator.SetTrigger("Alert");
            FindObjectOfType<AudioManager>().PlaySound("Alert");
            metadata[1] = -1f;
            metadata[0] = 0.6f;
        }
        // By C# precedence the check on this object's tag only guards the PlayerProjectile case,
        // so PlayerMelee contact enters this block whatever the tag.
        if ((tag == "Entity" || tag == "KO") && collisionObject.tag == "PlayerProjectile" || collisionObject.tag == "PlayerMelee")
        {
            if (collisionObject.GetComponent<EntityController>() != null)
            {
                // The projectile is always used up, even when it fails to hurt this entity.
                collisionObject.GetComponent<EntityController>().Kill();
            }
            if (collisionObject.GetComponent<EntityController>() != null && collisionObject.GetComponent<EntityController>().entityName == "Fireball")
            {
                if (!immuneToFire) { DropTimers(); Die(); }
            }
            else if (collisionObject.GetComponent<EntityController>() != null && collisionObject.GetComponent<EntityController>().entityName == "Iceball")
            {
                transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                // The rotation is reset first so that the frozen block is spawned upright.
                Freeze(collisionObject.GetComponent<EntityController>().references[1]);
            }
            else { DropTimers(); Die(); }
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        // Parenting while inside a platform trigger makes the entity ride along with it.
        if (collider.gameObject.tag == "MovingPlatform") { transform.parent = collider.gameObject.transform; }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        // Leaving loader range stops the entity, and projectiles are removed outright.
        if (collider.gameObject.tag == "EntityLoader") { loaded = false; if (tag == "PlayerProjectile" || tag == "EnemyProjectile") { StartCoroutine(DieAfterTime(0f)); } }
        if (collider.gameObject.tag == "MovingPlatform") { transform.parent = null; }
    }

    /// <summary>
    /// Returns the offset from this entity to the nearest Player-tagged object, or (9999, 9999, 0)
    /// when there is none nearer than that.
    /// </summary>
    Vector3 GetClosestPlayer()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        Vector3 closest = new Vector3(9999f, 9999f, 0f);
        foreach (GameObject p in players)
        {
            if ((transform.position - p.transform.position).magnitude < closest.magnitude) { closest = p.transform.position - transform.position; }
        }
        return closest;
    }

    /// <summary>
    /// FreezeRotation lets physics move the body without spinning it, while FreezeAll pins it
    /// completely.
    /// </summary>
    private void EnableMovement(bool m)
    {
        if (m)
        {
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        }
        else
        {
            rb.constraints = RigidbodyConstraints2D.FreezeAll;
        }
    }

    /// <summary>
    /// Bonus time is dropped before the kind is checked. A freezable entity is not destroyed: a
    /// block showing its current sprite and facing is spawned, with the sign of the x scale (e.g.
    /// -2 gives -1), and the entity is sent 1,000,000 units down until FrozenEnemy moves it back.
    /// </summary>
    public void Freeze(GameObject f) //make me frozen
    {
        DropTimers();
        if (!dieWhenFrozen)
        {
            GameObject frozenSprite = Instantiate(f, transform.position, transform.rotation);
            frozenSprite.GetComponent<FrozenEnemy>().enemy.sprite = GetComponent<SpriteRenderer>().sprite;
            float flipState = transform.localScale.x / Mathf.Abs(transform.localScale.x);
            frozenSprite.GetComponent<FrozenEnemy>().enemy.transform.localScale = new Vector3(flipState, 1f, 1f);
            frozenSprite.GetComponent<FrozenEnemy>().reference = gameObject;//now me shall always point to thee.
            transform.position -= Vector3.up * 1000000;
        }
        else { Kill(); }
    }

    /// <summary>
    /// Only in the infinity mode: adds timeDrop seconds (2 by default) to the shared timer, which
    /// GameManager caps at timerMax, and plays a bonus particle if one is attached.
    /// </summary>
    public void DropTimers()
    {
        if (GameManager.gamemode == "infinity")
        {
            GameManager.timer += timeDrop;
            SpawnBonusParticle sp = GetComponent<SpawnBonusParticle>();
            if (sp != null) { sp.Particle(); }
        }
    }

    /// <summary>
    /// Waits a random 1.25–2.5 s and throws only while alive, loaded and unpaused, then starts a
    /// fresh copy of itself.
    /// </summary>
    IEnumerator BrosController()
    {
        yield return new WaitForSeconds(Random.Range(1.25f, 2.5f));
        if (alive && loaded && GameManager.allowEntityMovement)
        {
            animator.SetBool("Throw", true);
            yield return new WaitForSeconds(0.2f);
            GameObject hammer = Instantiate(references[0], transform.position + Vector3.up, transform.rotation);
            hammer.tag = "EnemyProjectile";
            hammer.transform.localScale = transform.localScale;
            // The sign is multiplied by minus the scale sign: an x scale of 1 negates the hammer's
            // vel. Positive scale means the Bro faces left (see Update).
            hammer.GetComponent<EntityController>().vel *= -transform.localScale.x / Mathf.Abs(transform.localScale.x);
            animator.SetBool("Throw", false);
        }
        StartCoroutine(BrosController());
    }

    /// <summary>
    /// Death fling, done at most once because DieAfterTime clears alive. The body is unfrozen, set
    /// to a new rotation and launched upward at 15. It loses its collider and hinge so it falls
    /// through everything, gets gravity if it had none, and is destroyed after 4 s.
    /// </summary>
    public void Die()
    {
        if (alive)
        {
            EnableMovement(true);
            transform.rotation = new Quaternion(0f, 0f, 180f, 0f);
            rb.velocity = new Vector2(0f, 15f);

            Collider2D collider = GetComponent<Collider2D>();
            FindObjectOfType<AudioManager>().PlaySound("Knock");
            if (collider != null) { Destroy(GetComponent<Collider2D>()); }
            if (GetComponent<HingeJoint2D>() != null) { Destroy(GetComponent<HingeJoint2D>()); rb.gravityScale = 3.5f; }
            if (rb.gravityScale == 0f) { rb.gravityScale = 3.5f; }
            StartCoroutine(DieAfterTime(4f));
        }
    }

    public void Kill()
    {
        // Immediate removal with no fling.
        StartCoroutine(DieAfterTime(0f));
    }

    /// <summary>
    /// Only the first call on a living entity tears it down; later calls just schedule another
    /// Destroy.
    /// </summary>
    public IEnumerator DieAfterTime(float t)
    {
        if (alive)
        {
            alive = false;
            Destroy(GetComponent<Collider2D>());
            Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
            foreach (Collider2D c in colliders)
            {
                Destroy(c);
            }
            // Delays under 1 s remove the Rigidbody2D outright. Longer ones keep physics for the
            // fall and only stop the animation.
            if (t < 1f) { Destroy(rb); } else if (animator != null) { animator.enabled = false; }
            if (tag == "PlayerProjectile")
            {
                PlayerBehavior p = references[0].GetComponent<PlayerBehavior>();
                if (p != null)
                {
                    // A player projectile returns its ammo to the owner stored in references[0]
                    // when the owner's powerup still equals metadata[1].
                    if (p.powerup == metadata[1]) { p.ammo++; }
                }
            }
        }
        yield return new WaitForSeconds(t);
        Destroy(gameObject);
    }
}
