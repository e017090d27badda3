/// <summary>
/// Carries an assault into the assault states and the assault effects; Result and combatResult
/// are filled once the dice are known.
/// </summary>
public class cAssaultParameter {
	public cGameUnit Attacker;
	public cGameUnit Defender;
	public AssaultAction assaultAction;
	public eAssaultResult Result;
	public eCombatResult combatResult;

	public cAssaultParameter(cGameUnit att, cGameUnit def, AssaultAction aa) {
		Attacker = att;
		Defender = def;
		assaultAction = aa;
	}
}
