/*
 * Declares CharacterState, an enum of four values: grounded, jump, jumpcharge and stomp.
 */
using UnityEngine;

public enum CharacterState
{
    grounded, jump, jumpcharge, stomp
}
