using UnityEngine;

/// <summary>
/// Match settings: key 2i drives the orange character of pair i, key 2i+1 the blue one.
/// </summary>
public static class GameSetting
{
    public static int numberOfCharacterPerPlayer = 2;
    public static KeyCode[] characterInputs = { KeyCode.A, KeyCode.L, KeyCode.D, KeyCode.H };
}
