/// <summary>
/// UI helpers: a search of a transform's direct children by exact name that logs and returns null
/// when none matches, conversions from ids to image names, and resetting a cell's skill slot to a
/// default texture.
/// </summary>
public class MyUtil{
	public MyUtil(){
	
	}
	public UnityEngine.Transform GetChildOfGameObjectByName(UnityEngine.Transform parent, string findme) {
		for (int i = 0; i < parent.transform.GetChildCount(); i++) {
			if(parent.transform.GetChild(i).name.Equals(findme)) {
				return parent.transform.GetChild(i);
			}
		}
		UnityEngine.Debug.Log("Can not find game object " + findme);
		return null;
	}
	public string getMonsterImageFromId(int idx) {
		// Drops the first digit, so id 1023 gives "023".
		return idx.ToString ().Substring (1);
	}
	public string getSkillImageFromId(int idx) {
		return idx.ToString ();
	}
	public void disableInActiveSkill(FusionMonsterCell cell, int index) {
		cell.skills [index].enabled = true;
		cell.level_skills [index].enabled = false;
		cell.level_progress_texture [index].enabled = false;
		cell.skills[index].mainTexture = (UnityEngine.Resources.Load("Default/skill")) as UnityEngine.Texture2D;
	}
}
