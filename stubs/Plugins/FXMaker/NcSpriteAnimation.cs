// Stand-in for FXMaker's NcSpriteAnimation effect component (a sprite-sheet animation, restarted by the game).
using UnityEngine;

public class NcSpriteAnimation : MonoBehaviour
{
	public float m_fStartTime;

	/// Starts the animation over from its first frame now.
	public void ResetAnimation()
	{
		m_fStartTime = Time.time;
	}
}
