/*
 * Declares two enums of four values each, SFX and BGM, and nothing else.
 */
using UnityEngine;

public enum SFX
{
    charge,
    jump,
    bump,
    goal
}

public enum BGM
{
    china,
    night,
    yogya,
    ukulele,
}
