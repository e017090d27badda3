using UnityEngine;
using System.Collections;

/// <summary>
/// The shared explosion effect object (INF_EXPLODING_01, TANK_EXPLODING_01). Each call moves it to
/// the exploding unit, building or sticky bomb and replays its child effect of the given name
/// ("Explode", "Explo2"), which is switched off again once it has played.
/// </summary>
public class scriptAnimateUnitExplode : MonoBehaviour
{
	public float effectDuration = 2f;

	public void Explode(cGameUnit target, string effectName)
	{
		Play(target.DraggableObject.transform.position, effectName);
	}

	public void ExplodeBuilding(cGameBuilding target, string effectName)
	{
		Play(target.transform.position, effectName);
	}

	public void StickyBombExplode(GameObject bomb, string effectName)
	{
		Play(bomb.transform.position, effectName);
	}

	void Play(Vector3 position, string effectName)
	{
		transform.position = position;
		gameObject.SetActive(true);
		Transform effect = transform.Find(effectName);
		if (effect != null)
		{
			// Off and on again restarts an effect that is still playing.
			effect.gameObject.SetActive(false);
			effect.gameObject.SetActive(true);
			StartCoroutine(routine_Stop(effect.gameObject));
		}
	}

	IEnumerator routine_Stop(GameObject effect)
	{
		yield return new WaitForSeconds(effectDuration);
		effect.SetActive(false);
	}
}
