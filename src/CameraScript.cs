/*
 * Shakes the camera for duration seconds: each frame it sits at a random offset of up to
 * shakeAmount on x and y from where it stood at the start, and it returns there once Time.time
 * passes the end.
 */
using System.Collections;
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    public float shakeAmount = 0.1f;

    public void StartCameraShake(float duration)
    {
        StartCoroutine(ShakeCamera(duration));
    }

    IEnumerator ShakeCamera(float duration)
    {
        Vector3 originalPosition = transform.position;
        float endTime = Time.time + duration;
        while (Time.time < endTime)
        {
            transform.position = originalPosition
                + new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0f);
            yield return null;
        }
        transform.position = originalPosition;
    }
}
