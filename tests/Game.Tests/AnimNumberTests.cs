/*
 * Checks AnimNumber on Engine's simulated clock: the label counts up from 0 to 400, then a faded,
 * double-scale copy of the label is added 10 depth higher, the callback runs and the component
 * disables itself.
 */
using UnityEngine;
using Xunit;

public class AnimNumberTests
{
	[Fact]
	public void CountsTheLabelUpThenGrowsAFadingCopyAndCallsBack()
	{
		Engine.Reset();
		var go = new GameObject("Score");
		var label = new GameObject("Label").AddComponent<UILabel>();
		label.transform.parent = go.transform;
		var anim = go.AddComponent<AnimNumber>();
		anim.targetLabel = label;
		bool finished = false;
		anim.StartAnimation(0, 400, () => finished = true);
		Assert.Equal("0", label.text);

		Engine.RunSeconds(1f);
		// One second in, the value must sit strictly between the two ends, so the count climbs
		// gradually rather than jumping.
		int halfway = int.Parse(label.text);
		Assert.InRange(halfway, 1, 399);
		Assert.False(finished);

		Engine.RunSeconds(2f);
		Assert.Equal("400", label.text);
		Assert.True(finished);
		Assert.False(anim.enabled);
		Assert.Equal(2, go.transform.childCount);
		var copy = go.transform.GetChild(1).GetComponent<UILabel>();
		Assert.Equal(label.transform.localScale * 2, copy.transform.localScale);
		Assert.Equal(0f, copy.alpha, 3);
		Assert.Equal(label.depth + 10, copy.depth);
	}
}
