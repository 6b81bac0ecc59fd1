/*
 * Each frame while the player runs, takes pieces from the pools in turn and places them at nextZ,
 * one spacing apart, until they reach piecesAhead spacings past the player. The placement count
 * picks the pool and drives the theme change. ResetCounters restarts at the player's initial
 * position, and ResetCountersSaveMe resumes at the current one. Reseted disables every placed
 * piece still active and forgets them all.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Places pieces from the pools ahead of the player at a fixed spacing, changing theme every few pieces.
/// </summary>
public class PatternSystem : MonoBehaviour
{
    public static PatternSystem instance;

    public Pull[] pulls;
    public float spacing;
    public int piecesAhead;
    public int piecesPerTheme;
    public int themeCount;

    private int count;
    private float nextZ;
    private List<GameObject> placed = new List<GameObject>();

    public int CurrentThemeId { get; private set; }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (GameController.Instance.PlayerIsRunning())
        {
            float playerZ = GameController.Instance.GetPlayerController().transform.position.z;
            // With spacing 10, piecesAhead 5 and the player at z 100, pieces are added until nextZ
            // reaches 150, several in one frame if needed.
            while (nextZ < playerZ + spacing * piecesAhead)
            {
                GameObject piece = pulls[count % pulls.Length].GetAvailableObject();
                piece.transform.position = new Vector3(0, 0, nextZ);
                piece.SetActive(true);
                // Starts the trains of the piece (TunnelObj, TunnelObj2).
                piece.BroadcastMessage("Enable", SendMessageOptions.DontRequireReceiver);
                // Pools reuse their objects, so each is remembered once.
                if (!placed.Contains(piece))
                {
                    placed.Add(piece);
                }
                nextZ += spacing;
                count++;
                // With piecesPerTheme 4 and themeCount 3, the theme goes 0, 1, 2, 0 after the 4th,
                // 8th and 12th pieces.
                if (count % piecesPerTheme == 0)
                {
                    CurrentThemeId = (CurrentThemeId + 1) % themeCount;
                }
            }
        }
    }

    public void ResetCounters()
    {
        count = 0;
        CurrentThemeId = 0;
        nextZ = ShopCharacter.Instance.GetIniPlayerPos().z + spacing;
    }

    public void ResetCountersSaveMe()
    {
        nextZ = GameController.Instance.GetPlayerController().transform.position.z + spacing;
    }

    public void Reseted()
    {
        for (int i = 0; i < placed.Count; i++)
        {
            if (placed[i].activeSelf)
            {
                placed[i].BroadcastMessage("Disable", SendMessageOptions.DontRequireReceiver);
                placed[i].SetActive(false);
            }
        }
        placed.Clear();
    }
}
