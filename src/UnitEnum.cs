/*
 * Unit styles named by colour pairs, with SMALL variants for GREY_BLACK and GREEN_BLACK.
 */
using UnityEngine;

public enum UnitEnum
{
    ORANGE_WHITE,
    GREY_WHITE,
    GREY_BLACK,
    GREY_BLACK_SMALL,
    GREY_WHITE_RED,
    BLUE_WHITE,
    YELLOW_WHITE,
    GREEN_BLACK,
    GREEN_BLACK_SMALL,
    BLUE_WHITE_RED
}
