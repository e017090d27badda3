/// <summary>
/// Plain data holder with an index, sprite name, label text, data and a die flag; isThisBaseBonus
/// is true only when tooltipType, COMBAT_BONUS by default, is COMBAT_BONUS or DEFENSIVE_BONUS.
/// </summary>
public class FireModInfo
{
	public FireModInfo ()
	{
	}
		
		public int idx;
		
		public string spriteName;
		
		public string labelText;
		
		public SpriteInfoTypeData data;
		
		public bool isThisTheDie;
		
		public bool isThisBaseBonus {
				
				get {
						
						if (tooltipType == eInfoSpriteType.COMBAT_BONUS
								|| tooltipType == eInfoSpriteType.DEFENSIVE_BONUS) {
								
								return true;
						}
						
						return false;
				}
		}
		
		public eInfoSpriteType tooltipType = eInfoSpriteType.COMBAT_BONUS;
}
