// Stand-in for the NGUI widget kit: widgets, panels, the UI root, anchors, a centring helper and a
// position tween that hold their values; nothing is laid out or drawn.
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public int absolute;
    }

    // Readonly so that Instantiate gives each copy its own anchors instead of sharing these.
    public readonly AnchorPoint leftAnchor = new AnchorPoint();
    public readonly AnchorPoint rightAnchor = new AnchorPoint();

    /// <summary>The nearest UIRect on an ancestor object (not this object).</summary>
    public UIRect parent
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIRect rect = t.GetComponent<UIRect>();
                if (rect != null)
                {
                    return rect;
                }
            }
            return null;
        }
    }
}

public class UIWidget : UIRect
{
    public int width = 100;
    public int height = 100;

    public Vector2 localSize
    {
        get { return new Vector2(width, height); }
    }

    /// <summary>Snaps the local position to whole pixels.</summary>
    public void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), p.z);
    }

    public void MarkAsChanged()
    {
    }
}

public class UISprite : UIWidget
{
    private float fill = 1;
    public bool invert;

    public float fillAmount
    {
        get { return fill; }
        set { fill = Mathf.Clamp01(value); }
    }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : UIRect
{
    public void Refresh()
    {
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        Flexible,
        Constrained,
        ConstrainedOnMobiles
    }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
}

public static class NGUITools
{
    public static void MarkParentAsChanged(GameObject go)
    {
        foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
        {
            widget.MarkAsChanged();
        }
    }

    /// <summary>Sizes the object's BoxCollider (added if missing) to its widget; nothing happens without a widget.</summary>
    public static void AddWidgetCollider(GameObject go)
    {
        UIWidget widget = go.GetComponent<UIWidget>();
        if (widget == null)
        {
            return;
        }
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null)
        {
            box = go.AddComponent<BoxCollider>();
        }
        box.size = new Vector3(widget.width, widget.height, 0);
    }
}

public class UICenterOnChild : MonoBehaviour
{
    /// <summary>Moves this object at once so that the target's world x,y sit on the parent's (or 0,0).</summary>
    public void CenterOn(Transform target)
    {
        if (target == null)
        {
            return;
        }
        Vector3 centre = transform.parent != null ? transform.parent.position : Vector3.zero;
        Vector3 offset = centre - target.position;
        transform.position = transform.position + new Vector3(offset.x, offset.y, 0);
    }
}

public class TweenPosition : MonoBehaviour
{
    public Vector3 from;
    public Vector3 to;
}
