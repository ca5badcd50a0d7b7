using UnityEngine;

public class InfiniteModeGeneration : MonoBehaviour
{
    /// <summary>
    /// Static, so every segment shares it, and it keeps its value after the scene is reloaded.
    /// </summary>
    public static int distanceGenerated = 0;
    public int length;

    [Tooltip("Objects in [0] will only be generated if powerups and moons are not enabled. [1] will generate if powerups should appear, [2] if moons should appear.")]
    public GameObject[] specialGens;
    [Tooltip("Objects in [0] will only be generated in the easy generation, [1] in medium, and [2] in hard.")]
    public GameObject[] difficultyGens;

    //Every generation after initiation should have one of these attached to automatically continue level design
    public GameObject[] nextGeneration;
    private bool generatedNext = false;

    /// <summary>
    /// The powerup and moon thresholds are static and mutated, so the schedule carries over between
    /// runs. Power-ups reach x &gt; 0, 100, 225, 375; each gap grows by z.
    /// </summary>
    public static Vector3 powerupSpawn = new Vector3(0, 100, 25); //x = first spawn, y = added distance for next spawn, z = change in added distance
    public static Vector3 moonSpawn = new Vector3(150, 200, 10); //x = first spawn, y = added distance for next spawn, z = change in added distance

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The generatedNext flag makes each segment spawn exactly one successor. It fires once the
        // camera comes within 30 of the generated edge, measured one segment length ahead.
        if (!generatedNext && GameObject.FindWithTag("MainCamera").transform.position.x + length > distanceGenerated - 30)
        {
            GameObject newGen = Instantiate(nextGeneration[Random.Range(0, nextGeneration.Length)],
                                        transform.position + Vector3.right * length,
                                        transform.rotation);

            //Special object spawns on first gen after the time
            if (distanceGenerated > powerupSpawn.x && newGen.GetComponent<InfiniteModeGeneration>().specialGens.Length > 1)
            {
                newGen.GetComponent<InfiniteModeGeneration>().specialGens[1].SetActive(true);
                newGen.GetComponent<InfiniteModeGeneration>().specialGens[0].SetActive(false);
                powerupSpawn.x += powerupSpawn.y;
                powerupSpawn.y += powerupSpawn.z;
            }
            else if (distanceGenerated > moonSpawn.x && newGen.GetComponent<InfiniteModeGeneration>().specialGens.Length > 2)
            {
                newGen.GetComponent<InfiniteModeGeneration>().specialGens[2].SetActive(true);
                newGen.GetComponent<InfiniteModeGeneration>().specialGens[0].SetActive(false);
                moonSpawn.x += moonSpawn.y;
                moonSpawn.y += moonSpawn.z;
            }

            //easy mode is the default
            //increments to medium after 500 distance
            float easyMod = 1;
            // Hard chance is hardMod / (easyMod + mediumMod + hardMod). At 1500 distance,
            // mediumMod = 2 and hardMod = 2, so hard is 2/5; otherwise medium wins 2/3 of the time.
            float mediumMod = (distanceGenerated < 500) ? 0 : (distanceGenerated - 500) / 500f;
            //increments to hard after 1000
            float hardMod = (distanceGenerated < 1000) ? 0 : (distanceGenerated - 1000) / 250f;

            //Generate higher difficulty with scaling rates
            if (hardMod > Random.Range(0f, easyMod + mediumMod + hardMod) &&
                newGen.GetComponent<InfiniteModeGeneration>().difficultyGens.Length > 2)
            {
                newGen.GetComponent<InfiniteModeGeneration>().difficultyGens[2].SetActive(true);
                newGen.GetComponent<InfiniteModeGeneration>().difficultyGens[0].SetActive(false);
            }
            else if (mediumMod > Random.Range(0f, easyMod + mediumMod) &&
                newGen.GetComponent<InfiniteModeGeneration>().difficultyGens.Length > 1)
            {
                newGen.GetComponent<InfiniteModeGeneration>().difficultyGens[1].SetActive(true);
                newGen.GetComponent<InfiniteModeGeneration>().difficultyGens[0].SetActive(false);

            }



            generatedNext = true;
            // Updated after the checks, so the checks see the distance before this new segment.
            distanceGenerated += length;
        }

        //Destroy after it's generated and off screen
        if (GameObject.FindWithTag("MainCamera").transform.position.x > transform.position.x + length + 50)
        {
            // Removed once the camera is 50 past the segment's far end.
            Destroy(gameObject);
        }
    }
}
