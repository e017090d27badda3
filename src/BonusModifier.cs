/// <summary>
/// Holds one bonus entry. TotalValue multiplies the per-unit Value by Count. MaxCount comes from
/// the attached RecruitmentOption's Count when one is set, and otherwise from a stored value that
/// starts at 1.
/// </summary>
public class BonusModifier
{
	private int maxCount = 1;
	
    public BonusModifierType Type { get; set; }
	
	public MapSquare Square { get; set; }
	
	public MapSquare SquareBeforeBlock { get; set; }
	
	public RecruitmentOption RecruitmentOption { get; set; }
	
    public int Value { get; set; }

    public int Count { get; set; }
	
	public int TotalValue { get { return Value * Count; } }
	
	public int MaxCount 
	{ 
		get
		{
			return RecruitmentOption != null ? RecruitmentOption.Count : maxCount;
		}
		set
		{
			maxCount = value;
		}
	}
	
	public bool IsEditable 
	{ 
		get;
		set;
	}
	
	public int BaseValue { get; set; }
}
