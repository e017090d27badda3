/// <summary>
/// Four score kinds: Try 0, Drop 1, PenaltyKick 2, Conversion 3.
/// </summary>
public enum eScoreType
{
	Try,
	Drop,
	PenaltyKick,
	Conversion
}
