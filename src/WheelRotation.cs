using UnityEngine;

/// <summary>
/// Rotates the front or side wheels used in the Game
/// </summary>
public class WheelRotation : MonoBehaviour
{   
    /// <summary>
    /// It's necessary since char wheels and car wheels have a different rotation
    /// </summary>
    public bool charWheel;

    private float t;
    private float tSpeed = 0.07f;
    private float updateCount;
    private bool rotate;
    private float speedFactor = 1; 

    private void Update ()
    {
        // updateCount alternates between 0 and 1, so the wheel is updated every second frame.
        if (updateCount < 1)
            updateCount++;
        else
        {
            updateCount = 0;
            if (rotate)
            {
                //Only rotate if there is no player, or the wheel is close to the player and not too far beyond the lane edges (Right/Left)
                if (GameController.Instance.GetPlayerController() == null ||
                    ((Mathf.Abs(GameController.Instance.GetPlayerController().transform.position.z - this.transform.position.z) < 25) &&
                    (transform.position.x > (GameController.Instance.GetLeftLaneX() - GameController.Instance.GetSizeLaneX() / 2) - 3 ) &&
                    (transform.position.x < (GameController.Instance.GetRightLaneX() + GameController.Instance.GetSizeLaneX() / 2) + 3 )))
                {
                    // t goes from 0 to 1 per turn in steps of 0.07 times the speed magnitude. At
                    // -1.5 that is 0.105, about 10 steps or 20 frames per turn. Lerp clamps any
                    // overshoot above 1.
                    if (t < 1)
                        t += (tSpeed * Mathf.Abs(speedFactor));
                    else
                        t = 0;

                    // The sign picks the direction; char wheels sit at 90 on y and sweep the other
                    // way.
                    if (speedFactor > 0)
                    {
                        if(!charWheel)
                            transform.localEulerAngles = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(360, 0, 0), t);
                        else
                            transform.localEulerAngles = Vector3.Lerp(new Vector3(360, 90, 0), new Vector3(0, 90, 0), t);
                    }
                    else
                    {
                        if (!charWheel)
                            transform.localEulerAngles = Vector3.Lerp(new Vector3(360, 0, 0), new Vector3(0, 0, 0), t);
                        else
                            transform.localEulerAngles = Vector3.Lerp(new Vector3(0, 90, 0), new Vector3(360, 90, 0), t);
                    }
                }
            }
        }
    }

    #region external api
    /// <summary>
    /// Enables the rotation
    /// </summary>
    /// <param name="speed">Negative or positive values</param>
    public void EnableRotation(float speed = 1)
    {
        rotate = true;
        // A speed of zero freezes the wheel, as t stops advancing.
        speedFactor = speed;
    }

    /// <summary>
    /// Disable the rotation
    /// </summary>
    public void DisableRotation()
    {
        // Keeps the current angle and t, so rotation resumes from there.
        rotate = false;
    }
    /// <summary>
    /// Gets the current speed ( negative or positive values)
    /// </summary>
    /// <returns></returns>
    public float GetSpeed()
    {
        return speedFactor;
    }
    #endregion
}
