/*
 * PlayAnimation puts every coin back at its start position and full scale and shows it. Each coin
 * then gets a LeanTween scale to zero, delayed i × stagger, that hides it on completion. The FlyUp
 * coroutine lifts each coin flyHeight over flyTime after the same delay.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Sends its coins flying up from where they sit, one after another, shrinking them away as they go.
/// </summary>
public class CoinFlyUpManager : MonoBehaviour
{
	public GameObject[] coins;
	public float flyHeight = 300f;
	public float flyTime = 0.5f;
	public float stagger = 0.05f;

	Vector3[] startPositions;

	public void PlayAnimation ()
	{
		// Start positions are captured on the first call only; later calls reuse them.
		if (startPositions == null)
		{
			startPositions = new Vector3[coins.Length];
			for (int i = 0; i < coins.Length; i++)
			{
				startPositions [i] = coins [i].transform.localPosition;
			}
		}
		gameObject.SetActive (true);
		StopAllCoroutines ();
		for (int i = 0; i < coins.Length; i++)
		{
			GameObject coin = coins [i];
			LeanTween.cancel (coin);
			coin.transform.localPosition = startPositions [i];
			coin.transform.localScale = Vector3.one;
			coin.SetActive (true);
			LeanTween.scale (coin, Vector3.zero, flyTime).setDelay (i * stagger).setEase (LeanTweenType.easeInOutQuad).setOnComplete (() =>
			{
				coin.SetActive (false);
			});
		}
		StartCoroutine (FlyUp ());
	}

	IEnumerator FlyUp ()
	{
		float total = flyTime + stagger * coins.Length;
		for (float t = 0f; t < total; t += Time.deltaTime)
		{
			for (int i = 0; i < coins.Length; i++)
			{
				// Coin 2 at t 0.35 with the defaults: (0.35 − 0.1) / 0.5 gives p 0.5, which is 150
				// units up.
				float p = Mathf.Clamp01 ((t - i * stagger) / flyTime);
				coins [i].transform.localPosition = startPositions [i] + Vector3.up * (flyHeight * p);
			}
			yield return null;
		}
	}
}
