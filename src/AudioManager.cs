using UnityEngine;

public class AudioManager : MonoBehaviour
{

    AudioSource source;

    // Start is called before the first frame update
    void Start()
    {
        source = GetComponent<AudioSource>();
        // Volume is read once at Start, so later setting changes aren't applied.
        source.volume = SettingValues.AudioVolume;
    }
}
