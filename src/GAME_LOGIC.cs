/*
 * Pairs the game world with a movement logic built from this instance.
 */
using UnityEngine;

public class GAME_LOGIC
{
    public GAME_WORLD gameworld;
    public cMovementLogic movement_logic;

    public GAME_LOGIC(GAME_WORLD gw)
    {
        gameworld = gw;
        movement_logic = new cMovementLogic(this);
    }
}
