/// <summary>
/// Static audio volume setting, default 1, kept across scene loads.
/// </summary>
public struct SettingValues
{
    public static float AudioVolume { get => audioVolume; set => audioVolume = value; }

    public static float audioVolume = 1f;
}
