/*
 * Shakes a Cinemachine virtual camera for one second through its Perlin noise gains. Shake runs a
 * coroutine that sets both gains, waits, then calls CamReset, which also clears the character's
 * shaking flag.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [SerializeField]
    private CinemachineVirtualCamera cam;
    private CinemachineBasicMultiChannelPerlin perlin;
    private float amplitude = 2f;
    private float frequency = 2f;
    private float duration = 1f;

    private void Start()
    {
        GameManager.Manager.CameraShake = this;
        perlin = cam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
    }

    public void Shake()
    {
        StartCoroutine(ShakeCamera());
    }

    private IEnumerator ShakeCamera()
    {
        perlin.m_AmplitudeGain = amplitude;
        perlin.m_FrequencyGain = frequency;
        yield return new WaitForSeconds(duration);
        CamReset();
    }

    public void CamReset()
    {
        // Subtracts rather than zeroing: after one shake, gains set to 2 and then reduced by 2 end
        // at 0.
        perlin.m_AmplitudeGain -= amplitude;
        perlin.m_FrequencyGain -= frequency;
        GameManager.Manager.Character.IsShaking = false;
        
    }


}
