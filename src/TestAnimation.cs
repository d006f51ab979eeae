/*
 * After a two-second wait, starts the HP gauge's value animation with 0.1, 0.9, 3 and no callback.
 */
using UnityEngine;
using System.Collections;

public class TestAnimation : MonoBehaviour {
	public UIGaugeBar hpBar;
	
	void Start() {
		StartCoroutine(AnimatingHPBar(2));	
	}
	
	IEnumerator AnimatingHPBar(float delay) {
		yield return new WaitForSeconds(delay);
		hpBar.SetValueAnimation(0.1f, 0.9f, 3, null);	
	}
	
	void Update () {
	
	}
}
