using System.Collections;
using UnityEngine;

public class BlockController : MonoBehaviour
{
    /// <summary>
    /// A moving shell bumps the block: for a moment its tag is BumpedBlock, which kills entities
    /// standing on it (EntityController). Anything else does nothing.
    /// </summary>
    public void Trigger(GameObject g)
    {
        EntityController e = g.GetComponent<EntityController>();
        if (e != null && e.entityName == "Shell" && e.vel != 0f && tag != "BumpedBlock")
        {
            StartCoroutine(Bump());
        }
    }

    IEnumerator Bump()
    {
        string t = tag;
        tag = "BumpedBlock";
        yield return new WaitForSeconds(0.2f);
        tag = t;
    }
}
