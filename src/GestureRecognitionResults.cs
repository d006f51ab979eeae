/// <summary>
/// Structure to hold the result of the recognition.
/// </summary>
public struct GestureRecognitionResults
{  
	/// <summary>
	/// Result used in Euclidean distance recognition.
	/// </summary>
    public Result squaredError;

	/// <summary>
	/// Result used in Angular distance recognition.
	/// </summary>
    public Result absError;

    /// <summary>
    /// Pairs a reference class with its score; the outer struct keeps one Result per distance
    /// measure.
    /// </summary>
    public struct Result
    {
        public GestureRecognitonClass reference;
        public float score;    
    }
}
