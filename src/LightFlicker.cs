/*
 * Makes the attached Light flicker by picking a random intensity between 0.2 and 0.6 every 0.3
 * seconds, in an endless coroutine.
 */
using System.Collections;
using UnityEngine;

public class LightFlicker : MonoBehaviour
{
    private Light light;
    
    // Start is called before the first frame update
    void Start()
    {
        light = GetComponent<Light>();
        StartCoroutine(LightFlickering());
    }
    
    IEnumerator LightFlickering()
    {
        while (true)
        {
            light.intensity = Random.Range(.2f, .6f);
            yield return new WaitForSeconds(.3f);
        }
    }
}
