/*
 * Holds a ball kinematic at a start point until the player comes within
 * distanceToPlayerForThrowing behind it along z. It then releases the ball under gravity with one
 * velocity change whose x points toward the centre line. A hit from the Player-tagged object
 * knocks the ball up and forward. Each enable resets the ball, so a reused object can be thrown
 * again.
 */
using UnityEngine;

public class SoccerBall : MonoBehaviour
{
    [SerializeField]
    private float distanceToPlayerForThrowing = 0;
    [SerializeField]
    private Vector3 force = Vector3.zero;
    [SerializeField]
    private Transform startPosition = null;

    private Rigidbody ballRigidbody;
    private bool throwed = false;

    void Start()
    {
        throwed = false;
        ballRigidbody = GetComponent<Rigidbody>();
        this.transform.position = startPosition.position;
    }

    void OnEnable()
    {
        // On first activation OnEnable runs before Start, so the Rigidbody is fetched here as
        // well.
        if( ballRigidbody == null ) ballRigidbody = GetComponent<Rigidbody>();
        reset();
    }

    void Update()
    {
        var player = GameController.Instance.GetPlayerController();
        if( player != null )
        {
            if( transform.position.z <= ( player.transform.position.z + distanceToPlayerForThrowing ) )
            {
                // The ball must be ahead of the player and no farther than the threshold. With a
                // threshold of 10 and the player at z 0, a ball at 7 is thrown, while balls at 12
                // or -1 are not. throwed limits this to one throw per enable.
                if( transform.position.z > player.transform.position.z && !throwed )
                {
                    throwBall();
                }
            }
        }
    }

    void OnCollisionEnter( Collision collision )
    {
        if( collision.gameObject.tag == "Player" )
        {
            ballRigidbody.AddForce( new Vector3( ( Random.value > 0.5 ? -1 : 1 ) * 20, 20, 20 ), ForceMode.VelocityChange );
        }
    }

    private void throwBall()
    {
        throwed = true;
        ballRigidbody.isKinematic = false;
        ballRigidbody.useGravity = true;
        // A ball at x 3 gets -force.x, and one at x 0 or below gets +force.x.
        float finalForceX = transform.position.x > 0 ? -force.x : force.x;

        ballRigidbody.AddForce( new Vector3( finalForceX, force.y, force.z ), ForceMode.VelocityChange );
    }

    private void reset()
    {
        ballRigidbody.velocity = Vector3.zero;
        ballRigidbody.useGravity = false;
        ballRigidbody.isKinematic = true;
        transform.localPosition = startPosition.localPosition;
        throwed = false;
    }
}
