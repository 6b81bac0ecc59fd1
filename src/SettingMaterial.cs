using UnityEngine;

/// <summary>
/// Whether the scene is set at night, which turns the head lights on when the race starts.
/// </summary>
public class SettingMaterial : MonoBehaviour
{
    public static SettingMaterial instance;

    public bool night;

    void Awake()
    {
        instance = this;
    }

    public bool IsNight()
    {
        return night;
    }
}
