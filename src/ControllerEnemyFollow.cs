/*
 * Keeps the chasing vehicle behind the player with a coroutine that copies the player's x and
 * trails its z each frame. It reuses Controller's static helpers for its head lights and physics.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The chasing vehicle: stays a fixed distance behind the player while a side-hit counter runs.
/// </summary>
public class ControllerEnemyFollow : MonoBehaviour
{
    public float distance;
    public float animationSpeed = 1;
    public GameObject[] headLights;

    private bool running;

    public IEnumerator Run()
    {
        running = true;
        // The loop ends after Stop or once GameController drops its player controller, as
        // FinishRun does. The check runs at each resume, so Stop takes effect on the next frame.
        // Example: a distance of 6 with the player at z 100 places this vehicle at z 94, keeping
        // its own height.
        while (running && GameController.Instance.GetPlayerController() != null)
        {
            Vector3 playerPosition = GameController.Instance.GetPlayerController().transform.position;
            transform.position = new Vector3(playerPosition.x, transform.position.y, playerPosition.z - distance);
            yield return null;
        }
    }

    public void Stop()
    {
        running = false;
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
        // The resting spot is the same offset Run uses, but in local space.
        transform.localPosition = new Vector3(0, 0, -distance);
    }

    public void DisablePhysics()
    {
        Controller.DisablePhysics(gameObject);
    }

    public void TurnHeadLightsOn()
    {
        Controller.SetActive(headLights, true);
    }

    public void TurnHeadLightsOff()
    {
        Controller.SetActive(headLights, false);
    }
}
