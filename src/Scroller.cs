/*
 * Scrolls a UI element vertically by moving its RectTransform pivot with the Vertical input axis.
 * The pivot's y is clamped each frame to the range in bounds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Scroller : MonoBehaviour
{
    public float speed = 2.5f;
    public Vector2 bounds;

    private void Start()
    {
        // Orders bounds so x is the lower limit and y the upper. For example, (1, 0) becomes (0,
        // 1).
        if(bounds.x > bounds.y)
        {
            float L = bounds.x;
            bounds = new Vector2(bounds.y, L);
        }
    }


    // Update is called once per frame
    void Update()
    {
        // At full input the pivot moves 2.5 units per second with the default speed. Holding the
        // axis the other way reverses the direction.
        gameObject.GetComponent<RectTransform>().pivot += Vector2.up * Input.GetAxisRaw("Vertical") * speed * Time.deltaTime;
        Debug.Log(gameObject.GetComponent<RectTransform>().pivot.y.ToString() + " " + gameObject.GetComponent<RectTransform>().pivot.y.ToString());

        // Clamping after the move keeps pivot y within [bounds.x, bounds.y]. Pivot x is carried
        // over unchanged.
        if (gameObject.GetComponent<RectTransform>().pivot.y < bounds.x)
        {
            gameObject.GetComponent<RectTransform>().pivot = new Vector2(
                gameObject.GetComponent<RectTransform>().pivot.x,
                bounds.x
            );
        }

        if (gameObject.GetComponent<RectTransform>().pivot.y > bounds.y)
        {
            gameObject.GetComponent<RectTransform>().pivot = new Vector3(
                gameObject.GetComponent<RectTransform>().pivot.x,
                bounds.y
            );
        }

    }
}
