/*
 * On each enable, hides every tunnel variant and shows only the one at index
 * PatternSystem.instance.CurrentThemeId.
 */
using UnityEngine;

public class TunnelTheme : MonoBehaviour {
    [SerializeField]
    private GameObject[] tunnels;

    void OnEnable()
    {
        for (int i = 0; i < tunnels.Length; ++i)
        {
            tunnels[i].SetActive(false);
        }

        tunnels[PatternSystem.instance.CurrentThemeId].SetActive(true);
    }
}
