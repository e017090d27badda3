/*
 * On start, pushes this rigidbody with an explosion centred beside it, at a random angle off the
 * shooter-to-target line and with random strength.
 */
using UnityEngine;

public class TALTAVEL_SetInitialForces : MonoBehaviour {
	
	[HideInInspector] public cGameUnit shooter;
	[HideInInspector] public cGameUnit target;
	public float yDeviation = -0.25f;
	public int forza = 1500;
	
	void Start() {
		Setup(shooter, target);
	}
	
	public void Setup(cGameUnit shooter, cGameUnit target) {
		// Set direction forward of shooter
		Vector3 dir = target.transform.position - shooter.transform.position;
		dir = dir.normalized;
		// Setup randomness
		int maxDeviationAngle = -45;
		// tmp is -55 to -36, so the Y rotation is 35 to 54 degrees.
		int tmp = Random.Range(maxDeviationAngle-10,maxDeviationAngle+10);
		// Rotate direction
		dir = Quaternion.Euler(0, 90+tmp, 0) * dir;
		// Set final position
		Vector3 finalPos = transform.position;
		finalPos.x += dir.x*2;
		finalPos.y += yDeviation;
		finalPos.z += dir.z*2;
		// Set final force
		int sf = (int)forza / 4;
		// For 1500 this gives 1125 to 1874; forza is overwritten, so repeated calls compound.
		forza = Random.Range((int)forza - sf, (int)forza + sf);
		rigidbody.AddExplosionForce((float)forza, finalPos, 0, 2, ForceMode.Acceleration);
	}
	
}
