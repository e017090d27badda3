/*
 * Bundles the two units, the actions, the result and the button parameter object of one fire
 * exchange, and tracks which animation phase it is in; the constructor starts at BaseAnimation and
 * leaves assaultAction unset.
 */
using UnityEngine;
using talsaVioStrykerEngine.Persistence;

public class cFireParameters
{
    public cGameUnit Attacker;
    public cGameUnit Defender;
    public ShootingAction shootingAction;
    public AssaultAction assaultAction;
    public eCombatResult result;
    public string ID;
    public eFireAnimationPhase currentPhase;
    public AreaShootingAction asa;
    public eCombatType combatType;
    public cWinFireButtonsParameter parameters;

    public cFireParameters(string id, cGameUnit att, cGameUnit def, ShootingAction sa, eCombatResult res, AreaShootingAction _asa, cWinFireButtonsParameter _parameters)
    {
        this.ID = id;
        this.Attacker = att;
        this.Defender = def;
        this.shootingAction = sa;
        this.currentPhase = eFireAnimationPhase.BaseAnimation;
        this.result = res;
        this.asa = _asa;
        this.parameters = _parameters;
        // combatType is copied from the parameter object, so a null _parameters throws here.
        this.combatType = this.parameters.combatType;
    }

    /// <summary>
    /// Advances BaseAnimation to ApplyResult and any other phase to Final, so repeated calls stay
    /// at Final.
    /// </summary>
    public void Proceed()
    {
        if (currentPhase == eFireAnimationPhase.BaseAnimation)
            currentPhase = eFireAnimationPhase.ApplyResult;
        else
            currentPhase = eFireAnimationPhase.Final;
    }
}
