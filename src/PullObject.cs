/*
 * Tells listeners when a pooled object should be put away. This happens two seconds after its
 * renderer leaves every camera, through a TimerManager timer owned by this component. It also
 * happens on a physics step when the player is more than 5 units past it along z. Pull subscribes
 * to the event and deactivates the object.
 */
using UnityEngine;

public class PullObject : MonoBehaviour
{
    public delegate void BecameInvisibleEventHandler( PullObject pullObject );
    public event BecameInvisibleEventHandler OnObjectBecameInvisible;

    private void OnBecameInvisible()
    {
        AlleTro.Timer.TimerManager.Instance.AddTimer( 2f, RaiseBecameInvisibleEvent, this );
    }

    private void OnEnable()
    {
        // A piece taken again from the pool drops the hide still pending from its last use.
        AlleTro.Timer.TimerManager.Instance.RemoveAllTimersFrom( this );
    }

    public void RaiseBecameInvisibleEvent()
    {
        OnObjectBecameInvisible.Invoke( this );
    }

    void FixedUpdate()
    {
        if( GameController.Instance.GetPlayerController() != null )
        {
            if( GameController.Instance.GetPlayerController().transform.position.z > ( this.transform.position.z + 5f ) )
            {
                // Raised on each fixed step while the player stays ahead, until a handler
                // deactivates the object and FixedUpdate stops.
                OnObjectBecameInvisible.Invoke( this );
            }
        }
    }
}
