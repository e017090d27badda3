/// <summary>
/// Shared between an effect coroutine and its caller: the coroutine sets finished when its main part
/// is over.
/// </summary>
public class utilityAnimationInfo
{
	public bool finished;
}
