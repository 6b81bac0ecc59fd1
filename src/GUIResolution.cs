/*
 * Chooses the deviceList entry that describes the current screen and scales the UI to it. Awake
 * publishes the component as instance and picks the entry, first by exact pixel size and otherwise
 * by the closest width-to-height ratio. RefreshPanel then sets every resizable UIRoot to a fixed
 * height taken from that entry, swaps textures through GUITextureResolution, and over the next
 * frames redraws widgets and refits their colliders. GetDevice, FixRoot and RefreshPanel index
 * deviceList with the chosen entry, so they need GetResolution to have found one.
 */
using UnityEngine;
using System.Collections;

public class GUIResolution : MonoBehaviour
{

    [System.Serializable]
    public class Device
    {
        public string name;
        public int width;
        public int height;
        public float pixelSize = 1;
    }
    public Device[] deviceList;
    int device;
    /// <summary>
    /// When set, a device entry also matches the screen rotated by 90 degrees.
    /// </summary>
    public bool useForBothLandscapePortrait;
    public static GUIResolution instance;

    void Awake()
    {
        instance = this;
        GetResolution();
    }

    public void GetResolution()
    {

        // -1 marks no match; with an empty deviceList it stays -1.
        device = -1;
        float aspect = (float)Screen.width / Screen.height;

        for (int i = 0; i < deviceList.Length; i++)
        {
            Device currentDevice = deviceList[i];
            if (useForBothLandscapePortrait)
            {
                if ((currentDevice.width == Screen.width && currentDevice.height == Screen.height) ||
                    (currentDevice.width == Screen.height && currentDevice.height == Screen.width))
                {
                    device = i;
                    break;
                }
            }
            else
            {
                if (currentDevice.width == Screen.width && currentDevice.height == Screen.height)
                {
                    device = i;
                    break;
                }
            }
        }

        // No exact size matched, so the entry with the smallest aspect difference wins. On a tie
        // the earlier entry is kept, because only a strictly smaller difference replaces it. For a
        // 1024x768 screen (aspect 1.333), an entry of 2048x1536 gives a difference of 0 and beats
        // 1136x640 at 0.442.
        if (device == -1)
        {
            int bestDevice = -1;
            float bestAspectDiff = 0;
            for (int i = 0; i < deviceList.Length; i++)
            {
                Device currentDevice = deviceList[i];
                float deviceAspect = (float)currentDevice.width / currentDevice.height;

                checkAspect(aspect, deviceAspect, ref i, ref bestAspectDiff, ref bestDevice);

                if (useForBothLandscapePortrait)
                {
                    // The same entry is also tested in its rotated ratio, so a portrait screen can
                    // match a landscape entry.
                    deviceAspect = (float)currentDevice.height / currentDevice.width;
                    checkAspect(aspect, deviceAspect, ref i, ref bestAspectDiff, ref bestDevice);
                }
            }

            device = bestDevice;
        }
    }

    /// <summary>
    /// The first candidate is always taken, so later ones have a value to beat.
    /// </summary>
    void checkAspect(float aspect, float deviceAspect, ref int i, ref float bestAspectDiff, ref int bestDevice)
    {
        float aspectDiff = Mathf.Abs(aspect - deviceAspect);
        if (bestDevice == -1)
        {
            bestAspectDiff = aspectDiff;
            bestDevice = i;
        }
        else if (aspectDiff < bestAspectDiff)
        {
            bestAspectDiff = aspectDiff;
            bestDevice = i;
        }
    }

    public Device GetDevice()
    {
        return deviceList[device];
    }

    public void RefreshPanel(GameObject go)
    {
        FixRoot();
        UIWidget[] widgetList = go.GetComponentsInChildren<UIWidget>();
        if (widgetList != null)
        {
            foreach (UIWidget widget in widgetList)
            {
                GUITextureResolution tr = widget.GetComponent<GUITextureResolution>();
                if (tr != null)
                {
                    tr.Refresh();
                }
            }
        }
        StartCoroutine(refreshColliders(go));
    }

    void FixRoot()
    {
        // The height is the entry's height times pixelSize, or its width when the screen and the
        // entry face different ways. Example: an entry of 2048x1536 with pixelSize 0.5 on a
        // 768x1024 portrait screen gives 2048 x 0.5 = 1024 instead of 768.
        int w = deviceList[device].width;
        int h = deviceList[device].height;
        int manualHeight = (int)(h * deviceList[device].pixelSize);

        if (useForBothLandscapePortrait)
        {
            float aspect = (float)Screen.width / Screen.height;
            float dAspect = (float)deviceList[device].width / deviceList[device].height;
            if ((aspect > 1) != (dAspect > 1))
            {
                manualHeight = (int)(w * deviceList[device].pixelSize);
            }
        }

        // FindObjectsOfTypeAll also returns inactive roots, so hidden panels get the same height.
        UIRoot[] rootList = Resources.FindObjectsOfTypeAll(typeof(UIRoot)) as UIRoot[];
        if (rootList == null || rootList.Length == 0)
        {
            Debug.LogWarning("retinaPro; Could not find the UIRoot. Please add a UIRoot to your scene. The manual height will be set to :" + manualHeight);
        }
        else
        {
            foreach (UIRoot root in rootList)
            {
                // Roots tagged NonResizableUIRoot keep their own scaling.
                if (!root.gameObject.tag.Equals("NonResizableUIRoot"))
                {
                    // Setting the manual, minimum and maximum height to one value, with
                    // Constrained scaling, pins the UI to that virtual height.
                    root.scalingStyle = UIRoot.Scaling.Constrained;
                    root.manualHeight = manualHeight;
                    root.minimumHeight = manualHeight;
                    root.maximumHeight = manualHeight;
                }
            }
        }
    }

    /// <summary>
    /// Makes the object and each child widget pixel perfect and marks them as changed, and asks
    /// panels to rebuild both before and after.
    /// </summary>
    void RefreshVisible(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        UIPanel p = go.GetComponent<UIPanel>();

        if (p != null)
        {
            NGUITools.MarkParentAsChanged(go);
            go.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
        }

        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null)
        {

            w.MakePixelPerfect();
            w.MarkAsChanged();
        }

        UIWidget[] widgetList = go.GetComponentsInChildren<UIWidget>();
        if (widgetList != null)
        {
            foreach (UIWidget widget in widgetList)
            {
                widget.MakePixelPerfect();
                widget.MarkAsChanged();
            }
        }

        if (p != null)
        {
            p.Refresh();
            go.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
            NGUITools.MarkParentAsChanged(go);
        }
    }

    /// <summary>
    /// Waits for frame ends between passes, refreshing widgets before the colliders are refit and
    /// twice after, so each step works on the layout produced in an earlier frame.
    /// </summary>
    private IEnumerator refreshColliders(GameObject go)
    {
        yield return new WaitForEndOfFrame();
        RefreshVisible(go);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        FixColliders(go);
        RefreshVisible(go);
        yield return new WaitForEndOfFrame();
        RefreshVisible(go);
        yield return null;
    }

    private void FixColliders(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        UIPanel p = go.GetComponent<UIPanel>();

        BoxCollider wbc = go.GetComponent<BoxCollider>();
        if (wbc != null)
        {
            // NGUITools.AddWidgetCollider resizes an existing box collider to its widget's bounds.
            // GetComponentsInChildren also returns the object's own collider, so that one is
            // processed twice.
            NGUITools.AddWidgetCollider(wbc.gameObject);
        }

        BoxCollider[] wbcList = go.GetComponentsInChildren<BoxCollider>();
        if (wbcList != null)
        {
            foreach (BoxCollider wbcChild in wbcList)
            {
                NGUITools.AddWidgetCollider(wbcChild.gameObject);
            }
        }

        if (p != null)
        {
            go.BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);
            p.Refresh();
        }
    }
}
