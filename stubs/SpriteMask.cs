// Stand-in for the third-party sprite mask component: it only holds the mask's size.
using UnityEngine;

public class SpriteMask : MonoBehaviour
{
    public Vector2 size;
}
