/*
 * Instantiates bonusParticle one unit above this object and returns it. When both the particle's
 * SpriteRenderer and bonusSprite exist, it uses bonusSprite instead.
 */
using UnityEngine;

public class SpawnBonusParticle : MonoBehaviour
{
    public GameObject bonusParticle;
    public Sprite bonusSprite;

    public GameObject Particle()
    {
        GameObject particle = Instantiate(bonusParticle, transform.position + Vector3.up, Quaternion.identity);
        SpriteRenderer spr = particle.GetComponent<SpriteRenderer>();
        if (spr != null && bonusSprite != null)
        {
            spr.sprite = bonusSprite;
        }

        return particle;
    }
}
