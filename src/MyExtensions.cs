using System.Collections.Generic;

public static class MyExtensions
{
	/// <summary>
	/// Same as LinqTools' Shuffle.
	/// </summary>
	public static void Shuffle<T>(IList<T> list)
	{
		LinqTools.LinqToolsExtensions.Shuffle(list);
	}
}
