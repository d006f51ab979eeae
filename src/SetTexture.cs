using UnityEngine;

/// <summary>
/// Shows a texture of the game's resources (folder and resource id) on the UITexture of its object:
/// the placeholder first, then the loaded texture. The shared placeholder textures are here too.
/// </summary>
public class SetTexture : MonoBehaviour
{
	public delegate void OnTextureSet(SetTexture setTexture);

	private static Texture2D _monsterPlaceHolder;
	private static Texture2D _headShotPlaceHolder;
	private static Texture2D _skillIconPlaceHolder;
	private static Texture2D _marketItemPlaceHolder;
	private static Texture2D _emptySkillIcon;

	public static Texture2D MonsterPlaceHolder { get { return LoadDefault(ref _monsterPlaceHolder, "monster"); } }
	public static Texture2D HeadShotPlaceHolder { get { return LoadDefault(ref _headShotPlaceHolder, "icon"); } }
	public static Texture2D SkillIconPlaceHolder { get { return LoadDefault(ref _skillIconPlaceHolder, "skill"); } }
	public static Texture2D MarketItemPlaceHolder { get { return LoadDefault(ref _marketItemPlaceHolder, "market"); } }
	public static Texture2D EmptySkillIcon { get { return LoadDefault(ref _emptySkillIcon, "empty_skill"); } }

	private static Texture2D LoadDefault(ref Texture2D texture, string name)
	{
		if (texture == null) {
			texture = Resources.Load(DevelopmentSettings.GetDefaultResourcePath(name)) as Texture2D;
		}
		return texture;
	}

	private Texture resultTexture;

	/// <summary>
	/// The loaded texture; null while only the placeholder shows or when the load failed.
	/// </summary>
	public Texture ResultTexture {
		get { return resultTexture; }
	}

	/// <summary>
	/// Shows placeHolder (when given), loads folder/resourceId and shows it; callback runs when the
	/// load has ended, either way.
	/// </summary>
	public void Load(string folder, string resourceId, Texture placeHolder, OnTextureSet callback)
	{
		resultTexture = null;
		Show(placeHolder);
		ResourceManager.Load<Texture2D>(folder, resourceId, (url, data) => {
			resultTexture = data as Texture;
			Show(resultTexture);
			if (callback != null) callback(this);
		}, (url, fault) => {
			Debug.Log("*** Fail to load resource: " + url);
			if (callback != null) callback(this);
		});
	}

	/// <summary>
	/// NGUI widgets take their size from the scale.
	/// </summary>
	public void SetSize(Vector3 size)
	{
		transform.localScale = size;
	}

	private void Show(Texture texture)
	{
		if (texture != null) {
			GetComponent<UITexture>().mainTexture = texture;
		}
	}
}
