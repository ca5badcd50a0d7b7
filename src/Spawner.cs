/*
 * Spawns the prefab at an offset of outputDir on a timer. It runs only while entity movement is
 * allowed, an EntityLoader trigger overlaps the spawner, and no player is touching it. With
 * checkPlayer set, it also waits until a player is on the side outputDir points to. If a child is
 * assigned, the child first takes the prefab's sprite and slides out to the output point, and only
 * then is the real prefab spawned. Entities spawned toward the right are mirrored.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{

    public GameObject spawn;
    private GameObject spawned;
    
    public float interval = 3f;

    /// <summary>
    /// Time building up toward the next spawn. It drains at double speed while spawning is held
    /// back.
    /// </summary>
    private float time;

    public Vector3 outputDir;


    public bool checkPlayer;
    public GameObject child;
    private bool loaded;

    private bool playerInPlace;

    private bool spawnBlock = false;

    public string sound;

    void Start()
    {
        if(child != null)
        {
            child.SetActive(false);
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (checkPlayer)
        {
            // Reset every frame, so one player on the output side is enough to set it.
            playerInPlace = false;
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            
            foreach (GameObject player in players)
            {
                // An outputDir.x of exactly 0 counts as facing right.
                if (outputDir.x < 0 && player.transform.position.x < transform.position.x)
                {
                    playerInPlace = true;
                }
                if (outputDir.x >= 0 && player.transform.position.x > transform.position.x)
                {
                    playerInPlace = true;
                }
            }
        } else
        {
            playerInPlace = true;
        }

        if (loaded && GameManager.allowEntityMovement && playerInPlace && !spawnBlock)
        {
            time += Time.deltaTime;
            // Subtracting interval instead of zeroing keeps the leftover time. With interval 3 and
            // time 3.02, 0.02 carries over.
            if (time > interval)
            {
                // An empty sound skips audio. Otherwise an AudioManager must exist in the scene.
                if (sound != "")
                {
                    FindObjectOfType<AudioManager>().PlaySound(sound);
                }

                if (child == null)
                {
                    Spawn();
                } else
                {
                    // Gives the sliding child the prefab's sprite. In this branch spawning waits
                    // until the slide ends.
                    child.GetComponent<SpriteRenderer>().sprite = spawn.GetComponent<SpriteRenderer>().sprite;
                    child.SetActive(true);
                }

                time -= interval;
            }
        } else
        {
            // Drains only while positive, but one step can take it slightly below zero.
            if (time > 0)
            {
                time -= Time.deltaTime * 2;
            }
        }

        if (child != null)
        {
            if (child.activeSelf)
            {
                // Moves at 2.5 units per second. With an outputDir of length 1, the slide takes
                // 0.4 seconds.
                child.transform.position = Vector3.MoveTowards(child.transform.position, transform.position + outputDir, 2.5f * Time.deltaTime);
                // MoveTowards returns the target itself once it is within reach, so this check
                // fires when the slide ends.
                if (transform.position + outputDir == child.transform.position)
                {
                    // The child snaps home and hides before the real prefab appears at the output
                    // point.
                    child.transform.position = transform.position;
                    child.SetActive(false);
                    Spawn();
                }
            }
        }

    }

    private void Spawn()
    {
        spawned = Instantiate(spawn, transform.position + outputDir, transform.rotation);
        // Only right-pointing outputs are flipped. Other outputs keep the prefab's own facing and
        // vel.
        if (outputDir.x > 0)
        {
            EntityController entity = spawned.GetComponent<EntityController>();
            if (entity != null)
            {
                Vector3 scale = spawned.transform.localScale;
                spawned.transform.localScale = new Vector3(
                    -scale.x,
                    scale.y,
                    scale.z);
                // Flipping both the x scale and vel turns the entity around so it faces and moves
                // the other way.
                entity.vel *= -1f;
            }
        }
    }

    /// <summary>
    /// While any Player collider stays in contact, the timer is held back. Exit clears the block
    /// again.
    /// </summary>
    void OnCollisionStay2D(Collision2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            spawnBlock = true;
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            spawnBlock = false;
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        Debug.Log("col");
        // Spawning needs an EntityLoader trigger to overlap the spawner. Stay sets loaded and Exit
        // clears it.
        if (collider.gameObject.tag == "EntityLoader")
        {
            loaded = true;
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject.tag == "EntityLoader")
        {
            loaded = false;
        }
    }
}
