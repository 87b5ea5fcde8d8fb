using UnityEngine;

/// <summary>
/// Removes its object one second after it starts, used for the star bursts spawned on attack.
/// </summary>
public class ParticleScript : MonoBehaviour
{
    float timer;
    // Start is called before the first frame update
    void Start()
    {
        timer = 1;
    }

    // Update is called once per frame
    void Update()
    {
        timer -= 1 * Time.deltaTime;
        if (timer <= 0)
        {
            Destroy(gameObject);
        }
    }
}
