/*
 * On start, has GUIResolution rescale and refresh this object's widgets.
 */
using UnityEngine;

public class GUIRefresh : MonoBehaviour
{
	void Start ()
	{
		GUIResolution.instance.RefreshPanel(this.gameObject);
	}
}
