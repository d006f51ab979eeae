using System;
using UnityEngine;

public class ConfirmRemovePopup : Popup
{
	public delegate void doClickButton(GameObject button);

	public GameObject btnConfirm;

	public GameObject btnQuit;

	public ConfirmRemovePopup.doClickButton btnRemoveListener;

	public ConfirmRemovePopup.doClickButton btnQuitListener;

	public ConfirmRemovePopup()
	{
	}

	private void Start()
	{
		if (this.btnRemoveListener != null)
		{
			this.btnRemoveListener(this.btnConfirm);
		}
		if (this.btnQuitListener != null)
		{
			this.btnQuitListener(this.btnQuit);
		}
	}

	private void Update()
	{
	}

	protected override void Close()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
