using UnityEngine;

public class GUISpriteMask : MonoBehaviour 
{
	private SpriteMask mask;
	private UISprite sprite;

	// Use this for initialization
	void Start () 
	{
		mask = GetComponent<SpriteMask>();
		sprite = GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Keeps the mask the size of the sprite every frame.
		mask.size = sprite.localSize;			
	}
}
