/*
 * Holds one public friend count and has no behaviour of its own.
 */
using UnityEngine;

class CafeTutorialPlaceData
{
	public int num_friend;
}
