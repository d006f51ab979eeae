/*
 * Reports which button of a message box was clicked, as its position in arrayButtons, to a
 * delegate and, if set, to eventReceiver's named method as a ClickedEvent sent by SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMessageBox : MonoBehaviour
{
	public struct ClickedEvent{
		public UIMessageBox messageBox;
		public int clickedIndex;
	}

	public delegate void MessageBoxDidClickButtonAtIndex(UIMessageBox messageBox, int index);

	public List<GameObject> arrayButtons;

	public MessageBoxDidClickButtonAtIndex messageBoxDidClickButtonAtIndex;
	public GameObject eventReceiver;
	public string clickedEventCallBack;
	
	void Start()
	{
		foreach(GameObject go in arrayButtons)
		{
			UIEventListener.Get(go).onClick += OnClickButton;
		}
	}

	private void OnClickButton(GameObject go)
	{
		// -1 if the clicked object is not in the list.
		int clickedIndex = arrayButtons.FindIndex(obj => obj == go);
		
		if (messageBoxDidClickButtonAtIndex != null)
			messageBoxDidClickButtonAtIndex(this, clickedIndex);
		
		if (eventReceiver != null && clickedEventCallBack != null) {
			var buttonClickedEvent = new ClickedEvent();
			buttonClickedEvent.messageBox = this;
			buttonClickedEvent.clickedIndex= clickedIndex;
			
			eventReceiver.SendMessage(clickedEventCallBack, buttonClickedEvent, SendMessageOptions.DontRequireReceiver);
		}
	}
}
