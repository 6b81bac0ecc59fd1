/*
 * Moves a model forward in world space each frame while enabled. Each Enable call has a 3-in-4
 * chance to show the model and restore its scale from Awake; otherwise nothing changes.
 */
using UnityEngine;

public class TunnelObj2 : MonoBehaviour
{
    public float speed;
    public GameObject model;

    private Vector3 scaleIni;
    private bool enabled;

    public void Awake()
    {
        // Enable restores the scale taken here.
        scaleIni = transform.localScale;
        enabled = false;
        model.SetActive(false);
    }

    public void Update()
    {
        if (enabled)                                                                
            transform.Translate(speed * transform.forward, Space.World);
    }

    public void Enable()
    {
        if (Random.Range(0, 4) < 3)
        {
            transform.localScale = scaleIni;
            enabled = true;
            model.SetActive(true);
        }
    }

    public void Disable()
    {
        enabled = false;
        model.SetActive(false);
    }
}
