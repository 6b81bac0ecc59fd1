/*
 * Repeatedly sweeps the object from its start position by displacement, then rests for
 * disabledTime seconds before snapping back and sweeping again.
 */
using UnityEngine;

public class GUIShineAnimation : MonoBehaviour
{
    public int disabledTime;
    public Vector3 displacement;
    public float displacementSpeed;
    private Vector3 initPosition;

    private bool isMoving;
    private Transform myTr;
    private float finishTime;

    // Use this for initialization
    void Awake()
    {
        myTr = GetComponent<Transform>();
        initPosition = myTr.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (isMoving)
        {
            // Lerp scaled by deltaTime only approaches the target, so the sweep ends once x is
            // within 0.5 of it. Only x is tested, so the sweep expects a positive x displacement.
            if (myTr.localPosition.x < (initPosition + displacement).x - 0.5f)
            {
                myTr.localPosition = Vector3.Lerp(myTr.localPosition, initPosition + displacement, Time.deltaTime * displacementSpeed);
            }
            else
            {
                isMoving = false;
                finishTime = Time.timeSinceLevelLoad;
            }
        }
        else
        {
            // finishTime starts at 0, so the first sweep begins disabledTime seconds after the
            // level loads.
            if (Time.timeSinceLevelLoad >= finishTime + disabledTime)
            {
                myTr.localPosition = initPosition;
                isMoving = true;
            }
        }
    }
}
