using System.Collections.Generic;
using UnityEngine;


public class PvPOpponentCell : MonoBehaviour
{
	public List<UITexture> monsters;
	public UILabel opponentName;
	public UILabel opponentVP;
	public List<UISprite> stars;
	public UISprite background;
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Hides slots beyond the opponent's monster count or holding null, up to six.
	/// </summary>
	public void ShowOpponentInfo (PvPOpponentModel model, int rank)
	{
		opponentName.text = model.name;
        opponentVP.text = "Reward [9a0902]" + model.vp + " VP";
		for (int i = 0; i < 6; i++) {
			if (i < model.monsters.Length) {
				PvPOpponentMonster monster = model.monsters [i];
				if (monster != null) {
					monsters [i].transform.parent.gameObject.SetActive (true);

					if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
						// The callback reads a per-iteration copy of the slot index, so a load that
						// finishes after the loop ends still targets its own slot.
						int index = i;
						ResourceManager.Load<Texture2D> (monster.Icon, DevelopmentSettings.GetDefaultResourcePath ("icon"), delegate(string url, object data) {
						if(data!=null){
							Texture2D texture=data as Texture2D;
							monsters[index].mainTexture =texture;
						}
					});
					} else {
						GUIHelper.SetTexture (monsters [i].gameObject, "Monster_HeadShot", monster.ResourceId, SetTexture.HeadShotPlaceHolder);
					}
					continue;
				}
			}
			monsters [i].transform.parent.gameObject.SetActive (false);
		}
		// Example: rank 3 gives rankValue 1, so the first two stars are lit; rank 0 still lights
		// one.
		int rankValue=rank/2;
		for (int i = 0; i < 3; i++) {
			stars [i].spriteName = i > rankValue ? "star_no" : "star_yes";
			stars [i].MakePixelPerfect ();
		}
	}
}
