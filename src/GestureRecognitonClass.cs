using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A gesture as a stroke of points: a reference gesture (a skill's, shipped under Resources/Gesture/ as one "x y" point a
/// line) or the recognizer that holds the stroke being drawn (BattleController.gestureAlias). To compare, a stroke is
/// resampled to k_SamplePoints points evenly spaced along its length, moved to its centroid and scaled by its larger
/// extent; the squared error is the mean squared distance of the paired points, the angular error the mean angle (in
/// degrees) between the paired segments' directions.
/// </summary>
public class GestureRecognitonClass
{
	private const int k_SamplePoints = 32;

	public List<Vector2> points = new List<Vector2> ();

	/// <summary>
	/// The reference gesture of a skill's hint (Skill.SkillHint, e.g. Texture/Gesture/fire2 gives Gesture/fire2); null
	/// when none ships.
	/// </summary>
	public static GestureRecognitonClass Load (string skillHint)
	{
		TextAsset asset = Resources.Load ("Gesture/" + skillHint.Substring (skillHint.LastIndexOf ('/') + 1)) as TextAsset;
		if (asset == null)
			return null;
		GestureRecognitonClass gesture = new GestureRecognitonClass ();
		foreach (string line in asset.text.Split ('\n')) {
			string[] xy = line.Trim ().Split (' ');
			if (xy.Length == 2)
				gesture.AddPoint (new Vector2 (float.Parse (xy [0], System.Globalization.CultureInfo.InvariantCulture), float.Parse (xy [1], System.Globalization.CultureInfo.InvariantCulture)));
		}
		return gesture;
	}

	public void AddPoint (Vector2 point)
	{
		points.Add (point);
	}

	/// <summary>
	/// Drops the stroke in progress.
	/// </summary>
	public void ResetGesture ()
	{
		points.Clear ();
	}

	/// <summary>
	/// Scores this stroke against each reference (null ones skipped) and keeps the best for each distance measure; a
	/// result with no reference has the largest score.
	/// </summary>
	public GestureRecognitionResults Recognize (GestureRecognitonClass[] references)
	{
		GestureRecognitionResults results = new GestureRecognitionResults ();
		results.squaredError.score = float.MaxValue;
		results.absError.score = float.MaxValue;
		Vector2[] stroke = Normalize ();
		foreach (GestureRecognitonClass reference in references) {
			if (reference == null)
				continue;
			Vector2[] other = reference.Normalize ();
			float squared = 0f, angular = 0f;
			for (int i = 0; i < k_SamplePoints; i++) {
				Vector2 d = stroke [i] - other [i];
				squared += d.x * d.x + d.y * d.y;
				if (i > 0)
					angular += Angle (stroke [i] - stroke [i - 1], other [i] - other [i - 1]);
			}
			squared /= k_SamplePoints;
			angular /= k_SamplePoints - 1;
			if (squared < results.squaredError.score) {
				results.squaredError.reference = reference;
				results.squaredError.score = squared;
			}
			if (angular < results.absError.score) {
				results.absError.reference = reference;
				results.absError.score = angular;
			}
		}
		return results;
	}

	/// <summary>
	/// The angle between two directions in degrees; 0 where one has no length.
	/// </summary>
	private static float Angle (Vector2 a, Vector2 b)
	{
		float m = a.magnitude * b.magnitude;
		return m == 0f ? 0f : (float)System.Math.Acos (Mathf.Clamp ((a.x * b.x + a.y * b.y) / m, -1f, 1f)) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// The stroke resampled, centred and scaled as the class summary says.
	/// </summary>
	private Vector2[] Normalize ()
	{
		float length = 0f;
		for (int i = 1; i < points.Count; i++)
			length += (points [i] - points [i - 1]).magnitude;
		float interval = length / (k_SamplePoints - 1);

		Vector2[] sampled = new Vector2[k_SamplePoints];
		int count = 0;
		float walked = 0f;
		Vector2 previous = points [0];
		sampled [count++] = previous;
		for (int i = 1; i < points.Count && count < k_SamplePoints; i++) {
			float d = (points [i] - previous).magnitude;
			while (d > 0f && walked + d >= interval && count < k_SamplePoints) {
				previous = previous + (points [i] - previous) * ((interval - walked) / d);
				sampled [count++] = previous;
				d = (points [i] - previous).magnitude;
				walked = 0f;
			}
			walked += d;
			previous = points [i];
		}
		while (count < k_SamplePoints)
			sampled [count++] = points [points.Count - 1];

		Vector2 centroid = Vector2.zero, min = sampled [0], max = sampled [0];
		foreach (Vector2 p in sampled) {
			centroid += p / k_SamplePoints;
			min = new Vector2 (Mathf.Min (min.x, p.x), Mathf.Min (min.y, p.y));
			max = new Vector2 (Mathf.Max (max.x, p.x), Mathf.Max (max.y, p.y));
		}
		float size = Mathf.Max (Mathf.Max (max.x - min.x, max.y - min.y), 1e-6f);
		for (int i = 0; i < k_SamplePoints; i++)
			sampled [i] = (sampled [i] - centroid) / size;
		return sampled;
	}
}
