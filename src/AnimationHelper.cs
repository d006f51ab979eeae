/*
 * Keeps the character and destroy flag handed to EnterDieAnimation; ExecuteDieAnimation is a
 * coroutine that only waits half a second, and ExitDieAnimation does nothing.
 */
using UnityEngine;
using System.Collections;

public class AnimationHelper
{
	private Common tools;
	private GameObject DiedCharacter;

	private bool IsDestroy = false;

	public AnimationHelper()
	{
	}

	public void EnterDieAnimation(GameObject myCharacter, bool isDestroy)
	{
		IsDestroy = isDestroy;
		DiedCharacter = myCharacter;
	}

	public IEnumerator ExecuteDieAnimation()
	{
		yield return new WaitForSeconds(0.5f);
	}

	public void ExitDieAnimation()
	{
	}
}
