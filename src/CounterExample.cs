/*
 * Animates a numeric counter drawn by a shader on a UITexture, easing it from the last shown total
 * to the army's gold earned (story mode) or win points. ForcePoints activates the object and calls
 * InitNextRound, which reads the target from the game state. Update then advances a blend each
 * frame until the target is reached.
 */
using UnityEngine;

public class CounterExample : MonoBehaviour
{
	public int maxValue;
	public UITexture TargetTexture;
	public float minSpeed = 0.2f;
	public float maxSpeed = 10;
	public float minRollExponent = 0.4f;
	public float maxRollExponent = 0.5f;
	private const float pauseDuration = 1.0f;

	private void Start () {

		if(CampaignManager.Instance.PlayingScenario != null && CampaignManager.Instance.PlayingScenario.IsStoryMode) {
			useGold = true;
		}
		else {
			useGold = false;
		}
	}

	/// <summary>
	/// Each round starts from the value currently shown. If nothing changed, the round is marked
	/// reached so Update does nothing.
	/// </summary>
	private void InitNextRound () {
		startValue = (int)currentValue;

		if(Settings.GAMEWORLD != null && Settings.GAMEWORLD.GAME_Model != null && Settings.GAMEWORLD.GAME_Model.gameState != null) {
			targetValue = useGold ? Settings.GAMEWORLD.GAME_Model.gameState.OwnArmy.TotalGoldEarned : Settings.GAMEWORLD.GAME_Model.gameState.OwnArmy.TotalWinPoints;
		}
		else {
			targetValue = 0;
		}
		
		if(startValue == targetValue)
		{
			isTargetValueReached = true;
			return;
		}

		isTargetValueReached = false;
		blendAmount = 0;
		isPaused = false;

        if(!isTargetValueReached)
        {
            // A negative total shows the red cover and animates to its magnitude, e.g. -30 counts
            // to 30.
            if(targetValue < 0)
            {
                sprRedCover.gameObject.SetActive(true);
                targetValue = Mathf.Abs(targetValue);
            } else
            {
                sprRedCover.gameObject.SetActive(false);
            }
        }
	}

	#region MonoBehaviour
	private void OnEnable()
	{

	}

	private void OnDisable()
	{
	}

	private void Awake()
	{
		if (material != null) {
		currentValue = 0.0f;
		targetValue = 0;
		startValue = 0;
		targetValue = 10;
		isTargetValueReached = false;
		blendAmount = 0;
		isPaused = false;
		}

        // Awake needs a child named sprRedCover; it stays hidden until a round's target is
        // negative.
        sprRedCover = this.gameObject.transform.FindChild("sprRedCover").gameObject.GetComponent<UISprite>();
        sprRedCover.gameObject.SetActive(false);
	}

	public void ForcePoints()
	{
		this.gameObject.SetActive(true);
		InitNextRound ();
	}

	private void Update()
	{
		if (isTargetValueReached) {
			return;
		}

		// The material is fetched from this object's UITexture, and that frame does not animate.
		if (material == null) {
			UITexture target = this.gameObject.GetComponent<UITexture>();
			if(target != null) {
				material = target.material;
			}
		}
		else
		{
			// This is 0 at both ends and 1 halfway. With start 0, target 100 and current 50, speed
			// is maxSpeed; at 0 it is minSpeed.
			float gamePointDifEvolution = 1.0f - Mathf.Abs(Mathf.InverseLerp(startValue, targetValue, currentValue)-0.5f)*2;
			float speed = Mathf.Lerp(minSpeed, maxSpeed, gamePointDifEvolution);
		
			// Within 10 units of either end this shrinks, pulling the exponent toward
			// maxRollExponent.
			float earnedPointsLerp = Mathf.Clamp(Mathf.Abs(startValue - currentValue)/10.0f, 0.0f, 1.0f);
			earnedPointsLerp *= Mathf.Clamp(Mathf.Abs(targetValue - currentValue)/10.0f, 0.0f, 1.0f);
			float rollExponentMix = Mathf.Lerp(maxRollExponent, minRollExponent, earnedPointsLerp);

			if(material != null && !isTargetValueReached) {

				// Dividing by the span makes currentValue move about speed units per second.
				blendAmount += Time.deltaTime * (speed/Mathf.Abs(startValue - targetValue));

				currentValue = Mathf.Lerp((float)startValue, (float)targetValue, blendAmount);

				if (TargetTexture.material != null) {
				}

				if (TargetTexture.drawCall != null && TargetTexture.drawCall.dynamicMaterial != null) {
				TargetTexture.drawCall.dynamicMaterial.SetFloat("_Amount", currentValue);
				TargetTexture.drawCall.dynamicMaterial.SetFloat("_Rollexponent", rollExponentMix);

				}

				if(blendAmount >= 1.0f)
				{
					isTargetValueReached = true;
				}
			}
		}
	}

	#endregion

	private int startValue;
	private int targetValue;
	private float currentValue;
	private UISprite sprRedCover;
	
	public bool isTargetValueReached;
	private Mesh mesh;
	public Material material;
	
	private bool isPaused;
	private float blendAmount;
	private float pauseStartTime;

    private int newTargetFromOutside;

    private float timePassed;

	private bool useGold;
}
