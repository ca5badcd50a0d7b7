/*
 * Inspector-assigned prefab references for powerups and projectiles, with no behaviour.
 */
using UnityEngine;

public class PlayerPrefabs : MonoBehaviour
{
    public GameObject[] powerups;
    public GameObject fireball;
    public GameObject blade;
    public GameObject shuriken;
    public GameObject iceball;
}
