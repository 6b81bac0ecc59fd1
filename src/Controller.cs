/*
 * Moves the player's vehicle forward each frame of a run and counts down its power-up timers. It
 * also offers switches for its lights, pilot, animation speed, physics and starting pose. Update
 * and OnCollisionEnter act only while GameController reports the player running and names this
 * instance as the player controller, so other vehicles carrying the component stay idle. Shield
 * and the collision handler share GameAttribute.ageless: Shield sets it, the countdown clears it,
 * and a hit takes a life only while it is false.
 */
using UnityEngine;

/// <summary>
/// A vehicle: drives forward during the run and holds the timers of its power-ups, its lights and pilot.
/// </summary>
public class Controller : MonoBehaviour
{
    [HideInInspector]
    public float timeJump;
    [HideInInspector]
    public float timeMagnet;
    [HideInInspector]
    public float timeMultiply;
    [HideInInspector]
    public float timeSprint;
    [HideInInspector]
    public float timeImpulse;
    [HideInInspector]
    public float timeShield;
    [HideInInspector]
    public float timeFullMultiply;

    public float impulseDuration;
    public float shieldDuration;
    public float fullMultiplyDuration;
    public float animationSpeed = 1;
    public float headLightsOn;      //seconds the head lights stay on in the menu
    public float headLightsOff;     //seconds the head lights stay off in the menu

    public GameObject[] policeLights;
    public GameObject[] headLights;
    public GameObject pilot;
    public PlayerParticles particles;

    void Update()
    {
        if (GameController.Instance.PlayerIsRunning() && GameController.Instance.GetPlayerController() == this)
        {
            transform.Translate(Vector3.forward * GameAttribute.Instance.speed * Time.deltaTime, Space.World);

            // Each timer is clamped at zero, so an inactive power-up stays at 0 and a value above
            // 0 means active, which is the test IsMultiplyActive and IsFullMultiplyActive use.
            timeJump = Mathf.Max(0, timeJump - Time.deltaTime);
            timeMagnet = Mathf.Max(0, timeMagnet - Time.deltaTime);
            timeMultiply = Mathf.Max(0, timeMultiply - Time.deltaTime);
            timeSprint = Mathf.Max(0, timeSprint - Time.deltaTime);
            timeImpulse = Mathf.Max(0, timeImpulse - Time.deltaTime);
            timeFullMultiply = Mathf.Max(0, timeFullMultiply - Time.deltaTime);

            // The shield is handled on its own so that ageless is cleared only on the frame the
            // timer runs out; while timeShield is already 0, ageless is left alone. Example: a
            // timeShield of 0.01 with a 0.016 s frame becomes Max(0, -0.006) = 0, which the exact
            // comparison below catches.
            if (timeShield > 0)
            {
                timeShield = Mathf.Max(0, timeShield - Time.deltaTime);
                if (timeShield == 0)
                {
                    GameAttribute.Instance.ageless = false;
                }
            }
        }
    }

    // Only traffic costs the running vehicle a life; the ball handles its own hit.
    void OnCollisionEnter(Collision collision)
    {
        // The camera shakes on every traffic hit, even under a shield; only the life loss depends
        // on ageless. Because PlayerIsRunning needs a life above zero, further hits stop counting
        // once lives reach zero.
        if (GameController.Instance.PlayerIsRunning() && GameController.Instance.GetPlayerController() == this &&
            collision.gameObject.GetComponent<ControllerEnemyRandom>() != null)
        {
            GameAttribute.Instance.ActiveShakeCamera();
            if (!GameAttribute.Instance.ageless)
            {
                GameAttribute.Instance.life--;
            }
        }
    }

    public void Impulse()
    {
        // Assigning the full duration means a second pickup while active restarts the timer
        // instead of adding to it.
        timeImpulse = impulseDuration;
        particles.PlayNitro();
    }

    public void Shield()
    {
        timeShield = shieldDuration;
        // The countdown in Update is the only place in this class that sets ageless back to false.
        GameAttribute.Instance.ageless = true;
    }

    public void FullMultiply()
    {
        timeFullMultiply = fullMultiplyDuration;
    }

    public bool IsFullMultiplyActive()
    {
        return timeFullMultiply > 0;
    }

    public void EndFullMultiply()
    {
        timeFullMultiply = 0;
    }

    public bool IsMultiplyActive()
    {
        return timeMultiply > 0;
    }

    public void Animation(float speed)
    {
        GetComponentInChildren<Animator>().speed = speed;
    }

    public float GetAnimationSpeed()
    {
        return animationSpeed;
    }

    public void Reset()
    {
        // Restores the pose ShopCharacter provides, in local space, so the vehicle returns
        // relative to its parent.
        transform.localPosition = ShopCharacter.Instance.GetIniPlayerPos();
        transform.localRotation = ShopCharacter.Instance.GetIniPlayerRot();
    }

    public void DisablePhysics()
    {
        DisablePhysics(gameObject);
    }

    public void TurnPoliceLightsOn()
    {
        SetActive(policeLights, true);
    }

    public void TurnPoliceLightsOff()
    {
        SetActive(policeLights, false);
    }

    public void TurnHeadLightsOn()
    {
        SetActive(headLights, true);
    }

    public void TurnHeadLightsOff()
    {
        SetActive(headLights, false);
    }

    // Shared with ControllerEnemyFollow, which has a body and head lights too.
    internal static void DisablePhysics(GameObject vehicle)
    {
        // A vehicle without a Rigidbody is left unchanged. Making the body kinematic stops physics
        // from moving it, and zeroing velocity clears any speed it carried.
        Rigidbody body = vehicle.GetComponent<Rigidbody>();
        if (body != null)
        {
            body.isKinematic = true;
            body.velocity = Vector3.zero;
        }
    }

    internal static void SetActive(GameObject[] objects, bool active)
    {
        // Every entry must be non-null, or SetActive throws partway through the array.
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(active);
        }
    }

    public void EnablePilot()
    {
        pilot.SetActive(true);
    }

    public void DisablePilot()
    {
        pilot.SetActive(false);
    }
}
