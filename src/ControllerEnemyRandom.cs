using UnityEngine;

/// <summary>
/// A traffic vehicle; only its animation speed is controlled, for pause and resume.
/// </summary>
public class ControllerEnemyRandom : MonoBehaviour
{
    public float animationSpeed = 1;

    public void Animation(float speed)
    {
        GetComponentInChildren<Animator>().speed = speed;
    }

    public float GetAnimationSpeed()
    {
        return animationSpeed;
    }
}
