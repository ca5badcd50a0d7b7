using UnityEngine;

/// <summary>
/// Marks an entity whose motion comes from elsewhere; EntityController skips its routine.
/// </summary>
public class MovingObjects : MonoBehaviour
{
}
