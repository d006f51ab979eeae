/// <summary>
/// A reference gesture that recognition scores a drawn gesture against; GestureRecognitionResults
/// keeps the best one for each distance measure.
/// </summary>
public class GestureRecognitonClass
{
}
