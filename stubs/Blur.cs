// Stand-in for the standard assets' Blur image effect: only its enabled flag matters; nothing is blurred.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
    }
}
