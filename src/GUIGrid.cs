/*
 * Runs a carousel of the object's children. Each frame, children within a third of the screen
 * width of the horizontal centre ease up to full scale and the rest ease down to minScale; the
 * last such child becomes focusedIndex. While no finger touches the screen, focus on either end
 * child jumps to the opposite side through UICenterOnChild.
 */
using UnityEngine;

public class GUIGrid : MonoBehaviour 
{
	public Transform[] elements;
	public float minScale;
	public float speedScale;
	float thresholdTocenter;
	public Camera guiCamera;
	public int focusedIndex;
	void Awake()
	{
		thresholdTocenter = Screen.width/3;
		GetAllElements();
		uicenter = GetComponent<UICenterOnChild>();
	}
	void GetAllElements()
	{
		// The element list is built from the children present at Awake, so children added later
		// are not included.
		System.Array.Resize(ref elements,transform.childCount);
		int counter = 0;
		foreach(Transform child in transform)
		{
			elements[counter]=child;
			counter++;
		}
	}
	void ScaleElements()
	{
		for(int i=0; i< elements.Length;i++)
		{
			Vector3 elementPositionOnScreen = guiCamera.WorldToScreenPoint(elements[i].position);

			if(Screen.width/2 - elementPositionOnScreen.x < thresholdTocenter &&
			   Screen.width/2 - elementPositionOnScreen.x > -thresholdTocenter)
			{
				elements[i].localScale = Vector3.Lerp(elements[i].localScale,
				                                      Vector3.one,
				                                      Time.deltaTime*speedScale);
				focusedIndex = i;
			}
			else
			{
				elements[i].localScale = Vector3.Lerp(elements[i].localScale,
				                                      new Vector3(minScale,minScale,minScale),
				                                      Time.deltaTime*speedScale);
			}
		}
	}
	void OffLimits()
	{
		bool isTouching = Input.touchCount>0;

		// Wraps at the end children: with five children, focus on child 4 centres child 1 and
		// focus on child 0 centres child 3, since FocusOn adds one.
		if(focusedIndex == elements.Length-1 && isTouching==false)
		{
			FocusOn(0);
		}
		else if(focusedIndex == 0 && isTouching==false)
		{
			FocusOn(elements.Length-3);
		}
	}
	void Update()
	{
		OffLimits();
		ScaleElements();
	}

    /// <summary>
    /// Subtracts the one that FocusOn adds, so indices outside this class start at the second
    /// child.
    /// </summary>
    public int GetFocusedElement()
    {
        return focusedIndex - 1;
    }
    
    public void FocusOn(int i)
    {
        uicenter.CenterOn(elements[i+1]);
    }
	private UICenterOnChild uicenter;
	
}
