using UnityEngine;

/// <summary>
/// This script controls the train comming in and out on the back of the game
/// </summary>
/* 
 * When you create this component, add a WheelRotation to each of the wheels and move the side wheels, if you want these to rotate
 */
public class TunnelObj : MonoBehaviour {
    /// <summary>
    /// Tunnel trains only move forward and may stay hidden; the others shuttle back and forth
    /// between xMin and xMax.
    /// </summary>
    public bool insideTunnel;
    public bool positiveDir;

    private bool itemActive = false;
    private float xMin;
    private float xMax;
    private float speed = 1;

    private Vector3 iniPos = Vector3.zero;

    private WheelRotation[] wheels;
    private MeshRenderer[] renders;

    private void Update()
    {
        // Nothing moves until Enable sets itemActive, nor while paused or outside play.
        if (itemActive && !GameAttribute.gameAttribute.pause &&  GameAttribute.gameAttribute.isPlaying)
        {
            if (insideTunnel)
            {
                transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.World);
            }
            else
            {
                //In case the player  appears before of he leaves the game scene
                if (GameController.Instance != null && GameController.Instance.GetPlayerController() != null && xMin == 0)
                {
                    // An xMin of zero means the bounds are not set yet; they are computed once,
                    // when a player exists. With a lane size of 2 the train turns around at -20
                    // and 20.
                    xMin = (0 - GameController.Instance.GetSizeLaneX()) * 10;
                    xMax = (GameController.Instance.GetSizeLaneX()) * 10;
                }

                //Change the direction of the train, when it just appears on left or right sides
                if ( transform.position.x < xMin && !positiveDir)
                {
                    // Turning 180 degrees on y reverses the forward direction, and flipping
                    // positiveDir makes it turn only once per side. The train does not move on the
                    // frame it turns.
                    transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 180, transform.rotation.eulerAngles.z);
                    positiveDir = true;
                }
                else if (transform.position.x > xMax && positiveDir)
                {
                    transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 180, transform.rotation.eulerAngles.z);
                    positiveDir = false;
                }
                else
                    transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
            }
        }
    }

    ///VVVVVVVVVVVVVVV  to coordinate with the pull   VVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVVV
    /// <summary>
    /// Method used in the Pull gameObject, controlling when to activate/deactivate the train.
    /// </summary>
    public void Enable()
    {
        if (insideTunnel)
        {
            //Stores the initial position the first time, restores it afterwards
            if (iniPos == Vector3.zero)
                iniPos = transform.localPosition;
            else
                transform.localPosition = iniPos;


            // Looked up once and cached; the true argument includes inactive children.
            if (wheels == null)
                wheels = transform.GetComponentsInChildren<WheelRotation>(true);
            if (renders == null)
                renders = transform.GetComponentsInChildren<MeshRenderer>(true);

            //Chance of 50% to appear or not
            if (Random.Range(0, 2) == 0)
            {
                itemActive = true;
                speed = 2;
                EnableWheels();

                for (int i = 0; i < renders.Length; i++)
                {
                    renders[i].enabled = true;
                }
            }
            else
            {
                //It just hides the image
                for (int i = 0; i < renders.Length; i++)
                {
                    renders[i].enabled = false;
                }
            }
        }
        else
        {
            itemActive = true;
            //Train speed
            speed = Random.Range(2, 8);
        }
    }

    /// <summary>
    /// Method used in the Pull gameObject, controlling when to activate/deactivate the train.
    /// </summary>
    public void Disable()
    {
        // Only stops movement and wheels; renderers and position stay until the next Enable.
        itemActive = false;
        DisableWheels();
    }
    ///^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^


    #region wheels
    /// <summary>
    /// To rotate the wheels
    /// </summary>
    private void EnableWheels()
    {
        if (wheels != null && wheels.Length > 0)
        {
            for (int i = 0; i < wheels.Length; i++)
            {
                WheelRotation w = wheels[i];
                // The negative sign reverses the wheel direction and 1.5 scales its spin rate.
                w.EnableRotation(-1.5f);
            }
        }
    }

    /// <summary>
    /// Disable the wheels rotation
    /// </summary>
    private void DisableWheels()
    {
        if (wheels != null && wheels.Length > 0)
        {
            for (int i = 0; i < wheels.Length; i++)
            {
                WheelRotation w = wheels[i];
                w.DisableRotation();
            }
        }
    }
    #endregion
}
