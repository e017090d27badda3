/*
 * Two sides with fixed values, GERMAN 0 and ALLIES 1, so the default is GERMAN.
 */
using UnityEngine;

public enum PlayerSide
{
    GERMAN = 0,
    ALLIES = 1
}
