/*
 * Each frame, sizes the mask to a percentage of the parent sprite and sets the child tween to run
 * diagonally across it.
 */
using UnityEngine;

public class GUISparkMask : MonoBehaviour 
{
	private SpriteMask mask;
	private UISprite sprite;
	private TweenPosition tween;

	public float distFactor = 1;
	public Vector2 sizePercentage = new Vector2(100,100);

	// Use this for initialization
	void Start () 
	{
		mask = GetComponent<SpriteMask>();
		sprite = transform.parent.GetComponent<UISprite>();
		tween = transform.GetComponentInChildren<TweenPosition>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		mask.size = new Vector2 (sprite.localSize.x * sizePercentage.x/100, sprite.localSize.y * sizePercentage.y/100);
		
		// Example: a 200x100 sprite at 50 percent gives a 100x50 mask, and with distFactor 1 the
		// tween runs from (-100, 50) to (100, -50); z is left as it is.
		tween.from.x = -mask.size.x * distFactor;
		tween.from.y = mask.size.y * distFactor;

		tween.to.x = mask.size.x * distFactor;
		tween.to.y = -mask.size.y * distFactor;
	}
}
