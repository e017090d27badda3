/// <summary>
/// Holds one tutorial action: its type, an optional ID that defaults to -1, and a phase string.
/// </summary>
public class TutorialActionInfo
{		
	public eTutorialActionType actionType;
	public int? actionID = -1;
	public string phase = string.Empty;
	public TutorialActionInfo(eTutorialActionType type, int? id, string ph)
	{	
		actionType = type;
		actionID = id;
		phase = ph;
	}
}
