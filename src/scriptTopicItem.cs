using UnityEngine;

/// <summary>
/// On an entry of the rules topics list: the topic it opens.
/// </summary>
public class scriptTopicItem : MonoBehaviour
{
	public eRulesTopic Topic;
}
