using UnityEngine;
using System.Collections;

/// <summary>
/// Small helpers the screens share for buttons, sprites, labels, textures and badges. Where a
/// helper takes inChildren, the widget is looked for on the object or under it.
/// </summary>
public static class GUIHelper {
	public static Color textEnable = Color.white;

	private static Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	private static Shader greyScaleShader;
	private static Shader transparentColorShader;

	private const string kMonsterHeadShotFolder = "Monster_HeadShot";
	private const float kLabelFadeSeconds = 0.15f;

	/// <summary>
	/// Turns the button's collider on or off, so a disabled button gets no touches; with
	/// changeColor its sprites go grey (and its textures take the grey shader) while disabled.
	/// </summary>
	public static void EnableWidgetButton(GameObject button, bool enable, bool changeColor = true) {
		BoxCollider collider = button.GetComponent<BoxCollider>();
		if (collider != null) {
			collider.enabled = enable;
		}
		if (changeColor) {
			foreach (UISprite sprite in button.GetComponentsInChildren<UISprite>()) {
				sprite.color = enable ? Color.white : disabledColor;
			}
			foreach (UITexture texture in button.GetComponentsInChildren<UITexture>()) {
				texture.shader = enable ? GetTransparentColorShader() : GetGreyScaleShader();
			}
		}
	}

	/// <summary>
	/// Shows folder/resourceId (the placeholder until it has loaded) on the object's UITexture,
	/// grey when greyScale is set. The SetTexture returned can resize it.
	/// </summary>
	public static SetTexture SetTexture(GameObject go, string folder, string resourceId, Texture placeHolder = null, bool greyScale = false) {
		go.GetComponent<UITexture>().shader = greyScale ? GetGreyScaleShader() : GetTransparentColorShader();
		return LoadTexture(go, folder, resourceId, placeHolder, null);
	}

	/// <summary>
	/// As above; callback runs when the load has ended (ResultTexture is null when it failed).
	/// </summary>
	public static SetTexture SetTexture(GameObject go, string folder, string resourceId, Texture placeHolder, SetTexture.OnTextureSet callback) {
		return LoadTexture(go, folder, resourceId, placeHolder, callback);
	}

	private static SetTexture LoadTexture(GameObject go, string folder, string resourceId, Texture placeHolder, SetTexture.OnTextureSet callback) {
		SetTexture setTexture = go.GetComponent<SetTexture>();
		if (setTexture == null) {
			setTexture = go.AddComponent<SetTexture>();
		}
		setTexture.Load(folder, resourceId, placeHolder, callback);
		return setTexture;
	}

	/// <summary>
	/// Shows the texture at path (a local resource; an empty path clears it). A zero scale makes it
	/// pixel perfect, any other is its size.
	/// </summary>
	public static void SetUITexture(GameObject go, string path, Vector3 scale, bool inChildren = false, bool greyScale = false) {
		UITexture texture = inChildren ? go.GetComponentInChildren<UITexture>() : go.GetComponent<UITexture>();
		texture.mainTexture = string.IsNullOrEmpty(path) ? null : Resources.Load(path, typeof(Texture)) as Texture;
		texture.shader = greyScale ? GetGreyScaleShader() : GetTransparentColorShader();
		if (scale == Vector3.zero) {
			texture.MakePixelPerfect();
		} else {
			texture.cachedTransform.localScale = scale;
		}
	}

	public static void SetUISprite(GameObject go, string spriteName, bool inChildren = false) {
		UISprite sprite = inChildren ? go.GetComponentInChildren<UISprite>() : go.GetComponent<UISprite>();
		sprite.spriteName = spriteName;
	}

	public static void SetUILabel(GameObject go, string text, bool inChildren = false) {
		UILabel label = inChildren ? go.GetComponentInChildren<UILabel>() : go.GetComponent<UILabel>();
		label.text = text;
	}

	/// <summary>
	/// One star a rarity level: the first rarity stars show, the rest are hidden.
	/// </summary>
	public static void SetMonsterRarity(UISprite[] stars, int rarity) {
		for (int i = 0; i < stars.Length; i++) {
			if (stars[i] != null) {
				stars[i].gameObject.SetActive(i < rarity);
			}
		}
	}

	/// <summary>
	/// avatar_type 0: avatar is the leader's monster id, shown as its head shot; otherwise avatar is
	/// the Facebook picture's URL. Without an avatar the default picture of its kind shows.
	/// </summary>
	public static void SetUserAvatar(UITexture texture, int avatarType, string avatar) {
		if (avatarType == 0) {
			int monsterId;
			if (int.TryParse(avatar, out monsterId)) {
				SetTexture(texture.gameObject, kMonsterHeadShotFolder, DevelopmentSettings.MonsterResourceId(monsterId), FriendModel.DefaultAvatarMonster);
			} else {
				texture.mainTexture = FriendModel.DefaultAvatarMonster;
			}
		} else if (string.IsNullOrEmpty(avatar)) {
			texture.mainTexture = FriendModel.DefaultAvatarFacebook;
		} else {
			URLTexture urlTexture = texture.GetComponent<URLTexture>();
			if (urlTexture == null) {
				urlTexture = texture.gameObject.AddComponent<URLTexture>();
			}
			urlTexture.SetTexture(avatar, FriendModel.DefaultAvatarFacebook);
		}
	}

	public static void SetUserAvatar(UITexture texture, Friend friend) {
		SetUserAvatar(texture, friend.avatar_type, friend.avatar);
	}

	/// <summary>
	/// Shows the count on a badge and widens its background to fit the text; a badge is never
	/// narrower than it is high.
	/// </summary>
	public static void SetNotification(GameObject background, UILabel label, string text) {
		label.text = text;
		Vector3 scale = background.transform.localScale;
		float textWidth = label.relativeSize.x * label.cachedTransform.localScale.x;
		scale.x = Mathf.Max(scale.y, textWidth + scale.y / 2f);
		background.transform.localScale = scale;
	}

	/// <summary>
	/// A monster picture is size units square (the monster's size), times scale.
	/// </summary>
	public static void ScaleMonserTexture(int size, GameObject go, float scale = 1f) {
		float side = size * scale;
		go.transform.localScale = new Vector3(side, side, 1f);
	}

	public static void ScaleMonserTexture(MonsterStats monster, GameObject go, float scale = 1f) {
		ScaleMonserTexture(monster.size, go, scale);
	}

	public static void ScaleMonserTexture(MonsterStats monster, UITexture texture, float scale) {
		ScaleMonserTexture(monster.size, texture.gameObject, scale);
	}

	public static Shader GetGreyScaleShader() {
		if (greyScaleShader == null) {
			greyScaleShader = Shader.Find("Unlit/Transparent Colored Grayscale");
		}
		return greyScaleShader;
	}

	public static Shader GetTransparentColorShader() {
		if (transparentColorShader == null) {
			transparentColorShader = Shader.Find("Unlit/Transparent Colored");
		}
		return transparentColorShader;
	}

	/// <summary>
	/// Fades the label out, puts in the new text and fades it back in; run as a coroutine.
	/// </summary>
	public static IEnumerator ChangeLabelEffect(UILabel label, string text) {
		for (float t = 0f; t < kLabelFadeSeconds; t += Time.deltaTime) {
			label.alpha = 1f - t / kLabelFadeSeconds;
			yield return null;
		}
		label.text = text;
		for (float t = 0f; t < kLabelFadeSeconds; t += Time.deltaTime) {
			label.alpha = t / kLabelFadeSeconds;
			yield return null;
		}
		label.alpha = 1f;
	}

	public static void DestroyChild(GameObject go) {
		foreach (Transform child in go.transform) {
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Cuts text longer than maxLength at the last space within it (or at maxLength) and adds "...".
	/// </summary>
	public static string FitWord(string text, int maxLength) {
		if (string.IsNullOrEmpty(text) || text.Length <= maxLength) {
			return text;
		}
		int cut = text.LastIndexOf(' ', maxLength);
		return text.Substring(0, cut > 0 ? cut : maxLength) + "...";
	}

	/// <summary>
	/// Opens the help screen at the category the code names; the callback runs when it is closed.
	/// </summary>
	public static void ShowHelp(string categoryCode, System.Action callback = null) {
		// GetController makes the screen inactive; it shows over the screen that asked until its back button.
		HelpController help = ViewsManager.Instance.GetController<HelpController>();
		help.gameObject.SetActive(true);
		help.ShowHelp(categoryCode, true, callback);
	}
}
