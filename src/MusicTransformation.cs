/*
 * Builds a square grid of prefab cubes around the world origin and animates them from the audio
 * the listener hears. On each beat, Dance moves every cube's height toward a value drawn from its
 * distance to the centre, the spectrum bin and the volume sample at that distance. ChangeColor
 * recolours the cubes every colorTime seconds. Every shrinkTime seconds the outer ring is
 * destroyed and the grid size drops by one, down to minSize. The audio source can play microphone
 * input instead.
 */
using UnityEngine;
using System.Collections;

public class MusicTransformation : MonoBehaviour {
    [Header("Arena")]
    public Vector2 size;
    public int resolution;
    public GameObject prefab;

    /// <summary>
    /// Scales the exp(distance) height term, which grows fast: a distance of 5 gives about 148.
    /// </summary>
    [Range(-0.01f, 0.01f)] public float exponentialCoefficient;

    [Header("Shrinkage")]
    public int shrinkTime;
    public int minSize;
    private float shrinkTimer;
    private int shrinkInt;
    private int resolution_x;
    private int resolution_z;

    [Header("Music")]
    public float spectrumAmplitude;
    public float volumeAmplitude;
    [Space(10)] public bool useMicrophone;
    [Space(10)] public int sampleResolution;

    /// <summary>
    /// The beat period is 1 / 2^beatTime seconds, so 0 gives one second and 3 gives 0.125.
    /// </summary>
    [Space(10)] [Range(0, 13)] public int beatTime;
    [Range(0.0f, 1.0f)] public float lerpTime;
    
    [Header("Color")]
    public bool changeColor;
    public bool uniformColor;
    public float colorTime;
    [Range(0f, 1f)] public float colorFloat;
    public Vector2 colorRange;

    [Header("Misc.")]
    public int arraySafeZone;

    private AudioSource audioSource;
    private float[] spectrumData;
    private float[] volumeData;
    private float beatTimer;
    private float beatTimeFloat;
    private float colorTimer;
    private float maxMagnitude;


    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // GetSpectrumData needs a power-of-two length, so sampleResolution 10 gives 1024 samples.
        spectrumData = new float[(int)Mathf.Pow(2, sampleResolution)];
        volumeData = new float[spectrumData.Length];
        // Equals resolution times √2 over 2, which is just above the corner distance. Resolution
        // 10 gives about 7.07, against about 6.36 for a corner at (4.5, 4.5). Dividing the array
        // length by it maps distance to an index.
        maxMagnitude = 0.5f * new Vector2(resolution, resolution).magnitude;

        beatTimeFloat = 1.0f / Mathf.Pow(2, beatTime);
        beatTimer = beatTimeFloat;
        colorTimer = 0;

        if (transform.childCount > 0)
        {
            LayOut(resolution_x, resolution_z);
        }
        if (useMicrophone)
        {
            // Records a looping 10-second clip at 44100 Hz from the first device. The empty loop
            // blocks until samples exist, so playback does not start on silence.
            audioSource.clip = Microphone.Start(Microphone.devices[0], true, 10, 44100);
            audioSource.loop = true;
            while (!(Microphone.GetPosition(null) > 0))
            {
                
            }
            audioSource.Play();
        }
        resolution_x = resolution_z = resolution;
        if (transform.childCount > 0)
        {
            LayOut(resolution_x, resolution_z);
        }
        LayOut(resolution_x, resolution_z);
    }

    private void Update()
    {
        beatTimer -= Time.deltaTime;
        if (beatTimer <= 0)
        {
            StartCoroutine(Dance());
            beatTimer = beatTimeFloat;
        }

        colorTimer -= Time.deltaTime;
        if (colorTimer <= 0)
        {
            StartCoroutine(ChangeColor());
            colorTimer = colorTime;
        }

        shrinkTimer += Time.deltaTime;
        shrinkInt = (int)shrinkTimer;
        // Shrinks at most one ring per frame. With resolution 10 and minSize 6, the size goes 10,
        // 9, 8, 7, 6 and then stops.
        if (shrinkTimer > shrinkTime && resolution_x > minSize)
        {
            shrinkTimer = 0;
            RemoveCircumference();
            resolution_x--;
            resolution_z--;
        }
    }
    public IEnumerator Dance()
    {
        WaitForSeconds wait = new WaitForSeconds(beatTime);
        spectrumData = GetRawSpectrumData();
        AudioListener.GetOutputData(volumeData, 0);

        foreach (Transform child in transform)
        {
            // Cubes are placed around the world origin, so this is the distance from the grid
            // centre. With 1024 bins and maxMagnitude 7.07, a distance of 3 maps to about bin 434
            // before arraySafeZone is subtracted. lerpTime is the fraction of the gap to the
            // target height that each beat covers.
            float magnitude = new Vector2(child.transform.position.x, child.transform.position.z).magnitude;
            // arraySafeZone keeps the far corner's bin below Length; the bin index stops at 0 for the
            // centre cube of an odd grid.
            child.transform.position = Vector3.Lerp(child.transform.position,
                 new Vector3(child.transform.position.x, 0.5f + exponentialCoefficient * Mathf.Exp(magnitude) +
                spectrumAmplitude * Mathf.Abs(spectrumData[Mathf.Max(0, Mathf.RoundToInt(magnitude * (spectrumData.Length / maxMagnitude)) - arraySafeZone)]) +
                volumeAmplitude * Mathf.Abs(volumeData[Mathf.Max(0, Mathf.RoundToInt(magnitude * (volumeData.Length / maxMagnitude)) - arraySafeZone)]), child.transform.position.z), lerpTime);
        }
        yield return wait;
    }
    Color RandomizeColor()
    {
        return new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
    }
    float[] GetRawSpectrumData()
    {
        float[] outputData = new float[(int)Mathf.Pow(2, sampleResolution)];
        AudioListener.GetSpectrumData(outputData, 0, FFTWindow.BlackmanHarris);
        return outputData;
    }
    public IEnumerator ChangeColor()
    {
        WaitForSeconds wait = new WaitForSeconds(colorTime);

        foreach (Transform child in transform)
        {
            Renderer rend = child.GetComponent<Renderer>();
            if (uniformColor)
            {
                // Each channel is 0.21 plus its own random offset from colorRange, drawn
                // separately for every cube. A colorRange of (0, 0.3) keeps each channel between
                // 0.21 and 0.51.
                rend.material.color = new Color(0.21f +
                    Random.Range(colorRange.x, colorRange.y),
                    0.21f + Random.Range(colorRange.x, colorRange.y),
                    0.21f + Random.Range(colorRange.x, colorRange.y));
            }
            else
            {
                rend.material.color = RandomizeColor();
            }
        }
        yield return wait;
    }
    void LayOut(int resolution_x, int resolution_z)
    {
        // Coordinates are centred: size 4 gives -1.5, -0.5, 0.5, 1.5, and size 5 gives -2 to 2
        // with a centre cube. The "Ground" tag lets GroundDetection treat the cubes as floor.
        for (float x = -((resolution_x - 1) / 2f); x <= (resolution_x - 1) / 2f; x++)
        {
            for (float z = -((resolution_z - 1) / 2f); z <= (resolution_z - 1) / 2f; z++)
            {
                GameObject cube = Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity, transform);
                cube.name = "Cube (" + cube.transform.position.x + ", " + cube.transform.position.y + ", " + cube.transform.position.z + ")";
                cube.tag = "Ground";
                Renderer rend = cube.GetComponent<Renderer>();
                rend.material.color = RandomizeColor();
            }
        }
    }
    void RemoveCircumference()
    { 
        foreach(Transform child in transform)
        {
            // This runs before the size is decremented. The exact comparison holds because Dance
            // keeps x and z unchanged, lerping between equal values.
            if (Mathf.Abs(child.transform.position.x) == (resolution_x - 1) / 2f ||
                Mathf.Abs(child.transform.position.z) == (resolution_z -1)/ 2f)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
