using UnityEngine;

/// <summary>
/// Plays the rider's states on its Animator.
/// </summary>
public class AnimatorController : MonoBehaviour
{
    public void Resume()
    {
        GetComponentInChildren<Animator>().speed = 1;
    }

    public void PlayerIdle()
    {
        GetComponentInChildren<Animator>().Play("Idle");
    }

    public void CharacterRun()
    {
        GetComponentInChildren<Animator>().Play("Run");
    }
}
