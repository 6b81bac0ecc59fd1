/// <summary>
/// This script controls objects who are outside of the camera
/// </summary>
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of prefab instances, where an inactive instance counts as free.
/// </summary>
public class Pull : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab = null;
    [SerializeField]
    private int pullInitialSize = 0;

    private List<PullObject> pull = null;

    void Start()
    {
        pull = new List<PullObject>( pullInitialSize );

        fillPull();

        // GameController.Instance must exist by Start. Saving the player, starting play and
        // finishing the game all deactivate every instance.
        GameController.Instance.OnPlayerUsedSaveMe += disabllePullObjects;
        GameController.Instance.OnPlay += disabllePullObjects;
        GameController.Instance.OnGameFinished += disabllePullObjects;
    }

    public GameObject GetAvailableObject()
    {
        // The returned object is still inactive; until the caller activates it, the next call
        // returns it again. With none free the pool grows by one and never shrinks.
        PullObject pullObject = pull.Find( p => !p.gameObject.activeSelf );
        return ( pullObject ?? addNewObjectInPull() ).gameObject;
    }

    /// <summary>
    /// This method is used to disable objects when are outside the frustum(dsappeared). E.g after the player, cars, character..
    /// </summary>
    /// <param name="pullObject"></param>
    private void OnPullObjectBecameInvisible( PullObject pullObject )
    {
        pullObject.gameObject.SetActive( false );
    }

    private PullObject addNewObjectInPull()
    {
        PullObject pullObject = instantiatePrefab().GetComponent<PullObject>();
        pull.Add( pullObject );
        return pullObject;
    }

    /// <summary>
    /// Creates the initial amount of objects, defined in "Pull Initial Size"
    /// </summary>
    private void fillPull()
    {
        for( int i = 0; i < pullInitialSize; i++ )
        {
            pull.Add( instantiatePrefab().GetComponent<PullObject>() );
        }       
    }

    private GameObject instantiatePrefab()
    {
        GameObject newObj = GameObject.Instantiate( prefab.gameObject );
        // The PullObject is added at runtime so the prefab needs none; its event hides the
        // instance, returning it to the pool.
        newObj.AddComponent<PullObject>();
        newObj.GetComponent<PullObject>().OnObjectBecameInvisible += OnPullObjectBecameInvisible;
        return newObj;
    }

    private void disabllePullObjects()
    {
        for( int i = 0; i < pull.Count; i++ )
        {
            pull[i].gameObject.SetActive( false );
        }
    }
}
