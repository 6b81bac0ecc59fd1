/*
 * Shows a waiting panel with a blurred background and an animated clock. While the panel is
 * active, Update sweeps the clock fill down to empty and back up to full, changing direction at
 * each end.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class GUIWait : MonoBehaviour
{
    public GameObject cameraGUI;
    public GameObject cameraGUI3D;

    public GameObject panelWait;

    public UISprite clock;
    public UISprite backClock;

    private Blur blurNGUI;
    private Blur blurNGUI3D;

    // Use this for initialization
    void Start()
    {
        // The Blur components on the 2D and 3D GUI cameras are looked up here, so opening and
        // closing the panel need Start to have run.
        blurNGUI = cameraGUI.GetComponent<Blur>();
        blurNGUI3D = cameraGUI3D.GetComponent<Blur>();
    }

    private float clockT;
    private float clockDuration = 3.0f;
    private float clockDelta = 0.025f;

    // Update is called once per frame
    void Update()
    {
        if (IsPanelWait())
        {
            clockUpdate();
        }
    }

    public void Enable()
    {
        panelWait.SetActive(true);
    }

    public void Disable()
    {
        panelWait.SetActive(false);
    }

    public void OpenPanelWait()
    {
        Enable();

        blurNGUI.enabled = true;

        //timer display animation
        clockT = clockDuration;
        clock.fillAmount = clockDuration;
        clock.invert = false;
    }

    public void ClosePanelWait()
    {
        Disable();

        blurNGUI.enabled = false;
        blurNGUI3D.enabled = false;
    }

    public bool IsPanelWait()
    {
        return panelWait.activeInHierarchy;
    }

    /// <summary>
    /// The clock moves 0.025 per frame, not per second, so a full sweep of 3.0 takes 120 frames. At
    /// each end, clockT is placed one step inside the range and invert flips.
    /// </summary>
    private void clockUpdate()
    {
        clock.fillAmount = clockT / clockDuration;
        if (clock.invert)
        {
            clockT += clockDelta;
            if (clockT > clockDuration)
            {
                clockT = clockDuration - clockDelta;
                clock.invert = false;
            }
        }
        else
        {
            clockT -= clockDelta;
            if (clockT < 0)
            {
                clockT = 0 + clockDelta;
                clock.invert = true;
            }
        }
    }
}
