/*
 * Plays a one-shot coin-collect celebration each time the object is enabled. It then hides itself
 * and calls CompletionCallback once. PlayAnimation first resets every animated element, then
 * starts LeanTween tweens and two delayed actions on a fixed timeline. The starburst and glow
 * flash, the coin text scales in and fades out, and the background gives way to the coin fly-up
 * animation. Music volume is lowered at the start and faded again when the sequence ends.
 * OnDisable cancels the pending tweens, so an early disable stops the sequence mid-way.
 */
using UnityEngine;
using IXTADOR.Core;
using IXTADOR.Core.Audio;
using Oblebex;
using System;
using TMPro;
using UnityEngine.UI;

public class CoinGet : MonoBehaviour
{

	public GameObject Starburst;
	public CanvasGroup StarburstCanvasGroup;
	public GameObject BG;
	public SparkleManager SparkleAManager;
	public SparkleManager SparkleBManager;
	public CoinFlyUpManager CoinFlyUp;
	public GameObject CoinsTextGroup;
	public CanvasGroup CoinsTextCanvasGroup;
	public TextMeshProUGUI CoinsText;
	public Image CoinsImage;
	public RawImage CoinsTextGlow;
	/// <summary>
	/// Target scale for the glow's stretch tween: it widens to 5x and flattens to 0.75x height over
	/// 0.967 s while fading out.
	/// </summary>
	Vector3 FinalGlowScale;

	/// <summary>
	/// Invoked once when the 2.5 s timeline ends, then cleared, so each assignment fires at most
	/// one time.
	/// </summary>
	public Action CompletionCallback;

	// Use this for initialization
	void Awake ()
	{
		// Assigned in Awake, before the first OnEnable plays the animation.
		FinalGlowScale = new Vector3 (5.0f, 0.75f, 1.0f);
	}

	void OnEnable ()
	{
		PlayAnimation();
	}

	/// <summary>
	/// Cancels the tweens started in PlayAnimation so none keep running on a hidden object; BG
	/// tweens are cancelled inside the starburst callback instead.
	/// </summary>
	void OnDisable ()
	{
		LeanTween.cancel (CoinsTextGroup);
		LeanTween.cancel (Starburst);
		LeanTween.cancel (CoinsTextCanvasGroup.gameObject);
		LeanTween.cancel (CoinsTextGlow.gameObject);
	}
	
	void PlayAnimation ()
	{
		AudioManager.Instance.TriggerOneShot ("AUDIO_SFX_Banner_Collect_FreeGift");
		AudioManager.Instance.StartMusicFade(0.2f, (AudioManager.Instance.GetMusicVolume() * 0.3f), 0.1f, false);

		// Every element is put back to its starting pose before tweening, so re-enabling replays
		// from the same state.
		CoinsTextGroup.transform.localScale = new Vector3 (1.5f, 1.5f, 1f);
		StarburstCanvasGroup.alpha = 0.0f;
		Starburst.transform.localRotation = Quaternion.Euler (0f, 0f, 0f);
		BG.SetActive (true);
		CoinsTextGroup.SetActive (true);
		CoinsTextGroup.GetComponent<CanvasGroup> ().alpha = 1f;
		CoinsTextGlow.transform.localScale = Vector3.one;
		CoinsTextGlow.color = new Color(CoinsTextGlow.color.r, CoinsTextGlow.color.g, CoinsTextGlow.color.b, 1f);

		LeanTween.scale (CoinsTextGroup, Vector3.one, 0.267f).setEase (LeanTweenType.easeOutQuad);
		// The starburst fades in after 0.567 s over 0.3 s, finishing near 0.867 s; 0.167 s later
		// (about 1.03 s) it spins, fades, BG hides and the coin fly-up starts.
		LeanTween.alphaCanvas (StarburstCanvasGroup, 0.15f, 0.3f).setEase (LeanTweenType.easeOutQuad).setDelay (0.567f).setOnComplete (() => {
			// Unity cannot start a coroutine on an inactive object, so the follow-up is skipped if
			// the object was disabled during the fade.
			if (gameObject.activeInHierarchy) {
				StartCoroutine (GeneralUtil.ExecuteActionAfterTime (0.167f, () => {
				LeanTween.rotateZ (Starburst, 2.5f, 0.167f).setFrom (0.0f).setEase (LeanTweenType.easeOutQuad);
				LeanTween.alphaCanvas (StarburstCanvasGroup, 0f, 0.167f).setFrom (1f).setEase (LeanTweenType.easeOutQuad);
				LeanTween.cancel (BG);
				BG.SetActive (false);
				CoinFlyUp.PlayAnimation ();
			}));
			}
		});
		// Coin text starts fading at 0.967 s, just as the glow stretch ends, and is deactivated
		// about 0.1 s later.
		LeanTween.alphaCanvas (CoinsTextCanvasGroup, 0, 0.1f).setDelay (0.967f).setOnComplete(() => {
			CoinsTextGroup.SetActive(false);
		});

		LeanTween.alpha (CoinsTextGlow.gameObject, 0f, 0.667f).setEase (LeanTweenType.easeInOutQuad);
		LeanTween.scale (CoinsTextGlow.gameObject, FinalGlowScale, 0.967f).setEase (LeanTweenType.easeInOutQuad);

		SparkleAManager.PlayRandomSparklesInArea ();
		SparkleBManager.PlayRandomSparklesInArea ();

		// At 2.5 s, well after every tween above has ended, the callback runs, the object disables
		// itself (triggering OnDisable) and music is faded again.
		StartCoroutine (GeneralUtil.ExecuteActionAfterTime (2.5f, () => {
			if (CompletionCallback != null) {
				CompletionCallback ();
				CompletionCallback = null;
			}
			gameObject.SetActive (false);
			AudioManager.Instance.StartMusicFade(0.3f, AudioManager.Instance.GetMusicVolume(), 0.2f, false);
		}));
	}
}
