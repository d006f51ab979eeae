using UnityEngine;
using Mobage;

public class GetMoreCreditButton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Opens the platform bank dialog so the player can add platform currency.
	/// </summary>
	void OnClick()
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false, 1f);
		IAPurchase.Instance.openBankDialogue();
	}

}
