/*
 * Shows the saved star total and animates it. Start hooks UpdateStars to the save manager's
 * updateStars event. IncrementCounter saves the new total at once while the shown number counts up
 * to it frame by frame. StarBounce queues scale pulses of starObject that play one after another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using LormeRel.Collectibles;
public class UIStarWallet : MonoBehaviour
{
	[Space(10)]
	public int starCount;
	public TextMeshProUGUI textStarCount;

	[Space(10)]
	public Transform starObject;
	public AnimationCurve curveScale = new AnimationCurve();
	public float scalingSize;
	public float speed;
	/// <summary>
	/// Bounces asked for but not yet done; bouncing marks that a scaleStars run is active.
	/// </summary>
	private int stackCounter;
	private bool bouncing;

	// Start is called before the first frame update
	void Start()
	{
		ListenToSaveManager();
	}

	private void ListenToSaveManager()
	{
		// Checks every 0.1 seconds until the save manager exists, then subscribes.
		if (SaveManager.instance == null)
		{
			Invoke("ListenToSaveManager", 0.1f);
			return;
		}
		SaveManager.instance.updateStars += UpdateStars;
	}

	public void StarBounce()
	{
		stackCounter += 1;
		if (!bouncing)
		{
			StartCoroutine(scaleStars());
		}
	}

	public void IncrementCounter(int newCredit)
	{
		int bonusIncrement = 0;
		// Bigger credits count up faster: 250 adds 5 per frame, 2000 adds 100, and 100 or less
		// adds 1.
		if (newCredit > 100)
		{
			bonusIncrement = 4;
			if (newCredit > 1000)
			{
				bonusIncrement = 99;
			}
		}
		// The base is the saved total, so a credit that arrives while an earlier one is still
		// counting up adds to the whole of it, and the earlier count stops at once.
		starCount = SaveManager.instance.GetCurrentStars();
		newCredit += starCount;
		StartCoroutine(LaunchTextMechanics(newCredit, bonusIncrement));
		SaveManager.instance.SetTotalStars(newCredit);
	}

	public void UpdateStars()
	{
		starCount = SaveManager.instance.GetCurrentStars();
		textStarCount.text = starCount.ToString();
	}

	#region Animations
	IEnumerator LaunchTextMechanics(int newCreditValue, int bonusCounterValue)
	{
		while (starCount < newCreditValue)
		{
			starCount = Mathf.Min(starCount + 1 + bonusCounterValue, newCreditValue);
			textStarCount.text = starCount.ToString();
			yield return new WaitForEndOfFrame();
		}

		yield return null;
	}

	IEnumerator scaleStars()
	{
		bouncing = true;
		float elapsedTime = 0f;
		float curveTotalTime = curveScale.keys[curveScale.keys.Length - 1].time;
		float newSize = 0f;
		while (elapsedTime <= speed)
		{
			float timePercent = elapsedTime / speed;
			elapsedTime += Time.deltaTime;
			// Elapsed time over speed maps onto the curve's whole time span. The scale is 1 plus
			// scalingSize times the curve value, so a curve value of 0 keeps normal size.
			newSize = (scalingSize * curveScale.Evaluate(curveTotalTime * timePercent)) + 1;
			starObject.localScale = new Vector3(newSize, newSize, newSize);
			yield return null;
		}
		yield return null;
		stackCounter -= 1;
		bouncing = false;
		// Bounces asked for during this pulse play afterwards, one pulse each.
		if (stackCounter > 0)
		{
			StartCoroutine(scaleStars());
		}
	}
	#endregion
}
