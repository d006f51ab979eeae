/*
 * Sets a page-number row's label, white when selected else pale gold, and shows the underline only
 * on the last row.
 */
using UnityEngine;


public class PvPPageNumberRow : MonoBehaviour
{
	public UILabel lblPageNumber;
	public GameObject lineBellow;
	public void SetPage (string page, bool selected, bool lastRow)
	{
		lblPageNumber.text = page;
		lblPageNumber.color = selected ? Color.white : new Color (245f / 255, 226 / 255f, 159 / 255f);
		lineBellow.SetActive (lastRow);
	}
}
