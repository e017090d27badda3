/*
 * Interface for types that list PlayerAction objects; checkContext is true when a caller omits it.
 */
using System.Collections.Generic;

public interface PlayerActionEnumerator
{
	List<PlayerAction> EnumeratePlayerActions(bool checkContext=true);
}
