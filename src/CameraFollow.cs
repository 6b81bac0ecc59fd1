using UnityEngine;

/// <summary>
/// Keeps the camera at an offset from the player during a run and shakes it on hits.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public static CameraFollow instace;

    public Vector3 offset;
    public float shakeDuration;
    public float shakeAmount;

    private float shakeTimeLeft;

    void Awake()
    {
        instace = this;
    }

    // After Update, so the camera uses the position the player reached this frame.
    void LateUpdate()
    {
        if (GameController.Instance.IsPlaying())
        {
            Vector3 position = GameController.Instance.GetPlayerController().transform.position + offset;
            if (shakeTimeLeft > 0)
            {
                shakeTimeLeft -= Time.deltaTime;
                position += new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0);
            }
            transform.position = position;
        }
    }

    public void ActiveShake()
    {
        shakeTimeLeft = shakeDuration;
    }

    public void Reset()
    {
        shakeTimeLeft = 0;
    }
}
