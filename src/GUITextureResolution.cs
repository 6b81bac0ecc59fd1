/*
 * Uses the iphone texture for exactly two device names in the switch and the ipad texture for
 * every other name or a missing entry. It does this on start and whenever
 * GUIResolution.RefreshPanel calls Refresh.
 */
using UnityEngine;

public class GUITextureResolution : MonoBehaviour
{
	public Texture2D ipad;
	public Texture2D iphone;
	private UITexture texture;
	private GUIResolution.Device device;
    private bool init;

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        InitTexture();
        device = GUIResolution.instance.GetDevice();
        if (device != null)
        {
            switch (device.name)
            {
                case "iPad2x":
                    texture.mainTexture = ipad;
                    break;
                case "iPad":
                    texture.mainTexture = ipad;
                    break;
                case "iPhone4":
                    texture.mainTexture = iphone;
                    break;
                case "iPhone5":
                    texture.mainTexture = iphone;
                    break;
                case "Nexus7":
                    texture.mainTexture = ipad;
                    break;
                default:
                    texture.mainTexture = ipad;
                    break;
            }
        }
        else
        {
            texture.mainTexture = ipad;
        }
    }

    /// <summary>
    /// Looks up the UITexture once, on first use, because GUIResolution can call Refresh before
    /// this component's Start.
    /// </summary>
    private void InitTexture()
    {
        if (!init)
        {
            init = true;
            texture = transform.GetComponent<UITexture>();
        }
    }
}
