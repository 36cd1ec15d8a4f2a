using UnityEngine;

public class CameraController : MonoBehaviour
{
    Vector3 restPos;
    float shakeTimer;
    float shakeMagnitude;

    void Update()
    {
        if (shakeTimer > 0)
        {
            shakeTimer -= Time.deltaTime;
            if (shakeTimer > 0)
            {
                transform.localPosition = restPos + new Vector3(Random.Range(-shakeMagnitude, shakeMagnitude), Random.Range(-shakeMagnitude, shakeMagnitude), 0);
            }
            else
            {
                transform.localPosition = restPos;
            }
        }
    }

    public void ShakeCamera(float duration, float magnitude)
    {
        // A shake that starts during another keeps the first rest position, so the camera always
        // goes back to where it stood.
        if (shakeTimer <= 0)
        {
            restPos = transform.localPosition;
        }
        shakeTimer = duration;
        shakeMagnitude = magnitude;
    }
}
