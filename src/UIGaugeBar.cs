/*
 * Drives a slider bar, either set at once or animated across level-ups with iTween.
 * SetValueAnimation stores the start, target and level count, and StartNextAnimation chains the
 * steps. Each level fills the bar to full and restarts from zero, and the last step fills it to
 * the target. A negative count sets the target at once and calls back.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Zero/UI/Anim Gauge Bar")]
public class UIGaugeBar : MonoBehaviour
{
	public delegate void OnFinishCallback(GameObject go);
	/// <summary>
	/// Seconds to fill the whole bar; each step takes time in proportion to its distance, e.g. 0.2
	/// to 0.8 takes 0.3 s.
	/// </summary>
	private const float kFullBarDuration = 0.5f;

	private OnFinishCallback finishCallback;

	public UISprite backgroundSprite;
	public UISprite foregroundSprite;
	public UISlider percentageSlider;

	private float newPercentage;
	private float currentPercentage;
	private int levelChange = -1;

	// Use this for initialization
	void Start ()
	{

	}

	public void SetValue(float newPercentage)
	{
		if (newPercentage < 0f || newPercentage > 1f)
		{
			Debug.LogWarning("UIGaugeBar set value is weird: " + newPercentage);
			newPercentage = Mathf.Clamp01(newPercentage);
		}

		this.newPercentage = newPercentage;
		this.currentPercentage = newPercentage;
		percentageSlider.sliderValue = newPercentage;
	}

	public void SetValueAnimation(float currentPercentage, float newPercentage, int levelChange, OnFinishCallback callback)
	{
		if (newPercentage < 0f || newPercentage > 1f)
		{
			Debug.LogWarning("UIGaugeBar set value is weird: " + newPercentage);
			newPercentage = Mathf.Clamp01(newPercentage);
		}

		this.currentPercentage = currentPercentage;
		this.newPercentage = newPercentage;
		this.levelChange = levelChange;
		this.finishCallback = callback;

		StartNextAnimation();
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void StartNextAnimation()
	{
		Debug.Log("StartNextAnimation, levelChange: " + levelChange);
		if (levelChange > 0)
		{
			ExcuteAnimation(currentPercentage, 1.0f, (1.0f - currentPercentage) * kFullBarDuration);
		}
		else if (levelChange == 0)
		{
			ExcuteAnimation(currentPercentage, newPercentage, (newPercentage - currentPercentage) * kFullBarDuration);
		}
		else
		{
			currentPercentage = newPercentage;
			percentageSlider.sliderValue = newPercentage;
			
			if(finishCallback != null)
			{
				finishCallback(gameObject);
			}
		}
	}

	void ExcuteAnimation(float from, float to, float duration)
	{
		Debug.Log("ExcuteAnimation: " + from + ", to: " + to);
		// When the start is past the end, the step is skipped and the sequence moves on.
		if (from > to)
		{
			Debug.LogWarning("From value is less than to value");
			onFinishTweenAnimation();
		}
		else
		{
			// iTween calls tweenValue and onFinishTweenAnimation by name, so those names must stay
			// as written.
			Hashtable moveArgs = iTween.Hash(
				"from", from,
				"to", to,
				"time", duration,
				"onUpdate", "tweenValue",
				"oncompletetarget", gameObject,
				"oncomplete", "onFinishTweenAnimation"
				);

			iTween.ValueTo(gameObject, moveArgs);
		}
	}

	void tweenValue(float value)
	{
		percentageSlider.sliderValue = value;
	}

	void onFinishTweenAnimation()
	{
		// Each finished step uses up one level and restarts from an empty bar. With levelChange 2
		// the bar fills to full twice, then fills from zero to the target, and the callback runs
		// once the count reaches -1.
		levelChange -= 1;
		currentPercentage = 0;
		StartNextAnimation();
	}
}
