/// <summary>
/// A reference gesture that recognition scores a drawn gesture against; GestureRecognitionResults
/// keeps the best one for each distance measure.
/// </summary>
public class GestureRecognitonClass
{
	/// <summary>
	/// Drops a stroke in progress; a reference gesture holds none, so there is nothing to drop.
	/// </summary>
	public void ResetGesture()
	{
	}
}
