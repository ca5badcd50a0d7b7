using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerBehavior : MonoBehaviour
{
    /// <summary>
    /// 0 is none, 1 basic, higher is better.
    /// </summary>
    public int powerup = 0;
    public int ammo = 0;
    private float safeUntil = 0f;
    private bool dead = false;

    public void Powerup(int p)
    {
        // A basic power-up never replaces a better one.
        if (p == 1 && powerup > 1) { return; }
        powerup = p;
    }

    public void TakeDamage()
    {
        // Called every frame of contact, so the safe time and the dead flag make one hit count once.
        if (dead || Time.time < safeUntil) { return; }
        if (powerup > 0)
        {
            // The player cannot be hurt for two seconds after losing a power-up.
            powerup = 0;
            safeUntil = Time.time + 2f;
        }
        else
        {
            dead = true;
            GameManager.allowEntityMovement = false;
            FindObjectOfType<SceneFader>().FadeToFromDeath(SceneManager.GetActiveScene().name);
        }
    }

    public void Bounce(float f)
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        rb.velocity = new Vector2(rb.velocity.x, 15f * f);
    }
}
