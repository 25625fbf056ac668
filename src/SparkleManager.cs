using UnityEngine;

/// <summary>
/// Pops its sparkles at random places inside an area around it, each after a random delay, then
/// hides them again.
/// </summary>
public class SparkleManager : MonoBehaviour
{
	public GameObject[] sparkles;
	public Vector2 areaSize = new Vector2(400f, 200f);
	public float maxDelay = 0.5f;
	public float popTime = 0.25f;

	public void PlayRandomSparklesInArea ()
	{
		foreach (GameObject s in sparkles)
		{
			LeanTween.cancel (s);
			s.transform.localPosition = new Vector3 (Random.Range (-areaSize.x, areaSize.x) * 0.5f,
			                                         Random.Range (-areaSize.y, areaSize.y) * 0.5f, 0f);
			s.transform.localScale = Vector3.zero;
			s.SetActive (true);
			LeanTween.scale (s, Vector3.one, popTime).setDelay (Random.Range (0f, maxDelay)).setEase (LeanTweenType.easeOutQuad).setOnComplete (() =>
			{
				LeanTween.scale (s, Vector3.zero, popTime).setEase (LeanTweenType.easeInOutQuad).setOnComplete (() =>
				{
					s.SetActive (false);
				});
			});
		}
	}
}
