/*
 * Ice block that stands in for a frozen entity. It sizes its collider and sprites from the
 * entity's spriteSize and counts down about 12 s of unpaused time, then breaks and moves the
 * hidden entity back to the block's position. Below 8 s it falls unless resting on layer 6 ground,
 * and touching layer 6 while unstable shatters it and calls the entity's Die.
 */
using System.Collections;
using UnityEngine;

public class FrozenEnemy : MonoBehaviour
{
    public SpriteRenderer enemy;
    public GameObject reference;
    public GameObject breakParticles;
    public Sprite breakSprite;
    public Vector2[] sizes;
    public Sprite[] frozenSprites;
    public SpriteRenderer[] spriteRenderers;
    /// <summary>
    /// Seconds left, reduced only while entity movement is allowed.
    /// </summary>
    private float unfreezeTime = 12f;
    private float x = 0f;
    /// <summary>
    /// True while resting on layer 6; it protects the block from shattering and stops the pre-fall
    /// shake.
    /// </summary>
    private bool stable = false;
    private Animator animator;
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < sizes.Length; i++)
        {
            // Only a sizes entry equal to the entity's spriteSize configures the block; with no
            // match the prefab values stay.
            if (reference.GetComponent<EntityController>().spriteSize == sizes[i])
            {
                BoxCollider2D c = GetComponent<BoxCollider2D>();
                c.size = sizes[i] + new Vector2(0.125f, 0.125f);
                // Keeps the bottom-left unit cell on the origin: size (2, 2) gives a 2.125
                // collider with offset (0.5, 0.5).
                c.offset = (sizes[i] - new Vector2(1f, 1f))/2f;
                x = c.offset.x;
                spriteRenderers[0].sprite = frozenSprites[i];
                spriteRenderers[0].transform.localPosition = new Vector3(c.offset.x, c.offset.y, 0f);
                spriteRenderers[1].transform.localScale = sizes[i];
                spriteRenderers[1].transform.localPosition = new Vector3(c.offset.x, c.offset.y, 0f);
            }
        }
        StartCoroutine(Unfreeze());
    }

    // Update is called once per frame
    void Update()
    {
        float p = 0f;
        // Shakes 0.1 units when under 3 s are left, or from 9.5 down to 8 s unless stable, as a
        // warning before it drops.
        if (unfreezeTime < 3f || (unfreezeTime > 8f && unfreezeTime < 9.5f && !stable)) { p = 0.1f * Mathf.Sin(Time.time * 50f); }
        foreach (SpriteRenderer s in spriteRenderers) { s.transform.localPosition = new Vector3(x + p, s.transform.localPosition.y, 0f); }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.layer == 6)
        {
            if (unfreezeTime < 8f && !stable)
            {
                StopAllCoroutines();
                Destroy(gameObject);
                foreach (SpriteRenderer s in Instantiate(breakParticles, transform.position, transform.rotation).GetComponentsInChildren<SpriteRenderer>()) { s.sprite = breakSprite; }
                reference.transform.position = transform.position;
                if (reference.GetComponent<EntityController>() != null)
                {
                    reference.GetComponent<EntityController>().Die();
                }
            }
            else
            {
                // Ground touched before the 8 s mark marks the block stable, so it survives the
                // later drop.
                stable = true;
            }
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.layer == 6)
        {
            stable = false;
        }
    }

    IEnumerator Unfreeze()
    {
        // Steps of 0.05 s, so a full 12 s takes 240 unpaused steps.
        while (unfreezeTime > 0f)
        {
            yield return new WaitForSeconds(0.05f);
            if (GameManager.allowEntityMovement)
            {
                unfreezeTime -= 0.05f;
            }
            if (unfreezeTime < 8f && !stable) { GetComponent<Rigidbody2D>().gravityScale = 4.5f; }
        }
        Destroy(gameObject);
        foreach (SpriteRenderer s in Instantiate(breakParticles, transform.position, transform.rotation).GetComponentsInChildren<SpriteRenderer>()) { s.sprite = breakSprite; }
        if (reference != null)
        {
            reference.transform.position = transform.position;
        }
    }
}
