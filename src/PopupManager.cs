using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes popups from their prefabs under popupContainer, each over a full-screen background that
/// catches taps outside it. The background follows its popup: shown while the popup is active,
/// removed when the popup is destroyed.
/// </summary>
public class PopupManager : MonoBehaviour {
	public GameObject popupContainer;
	public GameObject bottomContainer;

	public MessageBox messageBoxPrefab;
	public CandyRewardPopup candyRewardPrefab;
	public DungeonResultPopup dungeonResultPrefab;
	public FriendListPopup friendListPrefab;
	public FusionSkillPopup fusionSkillPrefab;
	public AwakenSkillPopup awakenSkilPrefab;
	public AwakenSkillNoticePopup awakenSkillNoticePrefab;

	private const string kPrefabPath = "prefabs/popup/";
	// Each new popup sits this much nearer the camera than the one before; its background just behind it.
	private const float kDepthStep = 10f;
	private const float kBackgroundSize = 10000f;

	private List<KeyValuePair<Popup, GameObject>> backgrounds = new List<KeyValuePair<Popup, GameObject>>();

	private static PopupManager _instance;
	/// <summary>
	/// The scene's manager; made on first use when the scene has none.
	/// </summary>
	public static PopupManager Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("PopupManager");
				DontDestroyOnLoad(go);
				go.AddComponent<PopupManager>();
			}
			return _instance;
		}
	}

	void Awake() {
		if (_instance != null && _instance != this) {
			Destroy(this);
			return;
		}
		_instance = this;
		// The bottom container is made first, so what it holds stays under the popups.
		if (bottomContainer == null) {
			bottomContainer = AddChild(gameObject, "BottomContainer");
		}
		if (popupContainer == null) {
			popupContainer = AddChild(gameObject, "PopupContainer");
		}
		messageBoxPrefab = LoadPrefab(messageBoxPrefab, "MessageBox");
		candyRewardPrefab = LoadPrefab(candyRewardPrefab, "CandyRewardPopup");
		dungeonResultPrefab = LoadPrefab(dungeonResultPrefab, "DungeonResultPopup");
		friendListPrefab = LoadPrefab(friendListPrefab, "FriendListPopup");
		fusionSkillPrefab = LoadPrefab(fusionSkillPrefab, "FusionSkillPopup");
		awakenSkilPrefab = LoadPrefab(awakenSkilPrefab, "AwakenSkillPopup");
		awakenSkillNoticePrefab = LoadPrefab(awakenSkillNoticePrefab, "AwakenSkillNoticePopup");
	}

	private static GameObject AddChild(GameObject parent, string name) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	private T LoadPrefab<T>(T current, string name) where T : Popup {
		if (current != null) {
			return current;
		}
		GameObject prefab = Resources.Load(kPrefabPath + name) as GameObject;
		return prefab != null ? prefab.GetComponent<T>() : null;
	}

	/// <summary>
	/// A prefab is copied under popupContainer; one with createPrefab off is already in the scene
	/// and is used as it is. Either way the popup gets its background. It is not shown: the caller
	/// calls Show.
	/// </summary>
	public T CreatePopup<T>(T prefab) where T : Popup {
		T popup = prefab;
		if (prefab.createPrefab) {
			GameObject go = NGUITools.AddChild(popupContainer, prefab.gameObject);
			Vector3 pos = go.transform.localPosition;
			go.transform.localPosition = new Vector3(pos.x, pos.y, -kDepthStep * (backgrounds.Count + 1));
			popup = go.GetComponent<T>();
		}
		if (FindBackground(popup) == null) {
			AddBackground(popup);
		}
		return popup;
	}

	/// <summary>
	/// For a popup already in the scene (createPrefab off) that is shown again: it gets its
	/// background back if it had none.
	/// </summary>
	public void UpdatePopup(Popup popup) {
		if (FindBackground(popup) == null) {
			AddBackground(popup);
		}
	}

	public void DestroyBackground(Popup popup) {
		for (int i = backgrounds.Count - 1; i >= 0; i--) {
			if (ReferenceEquals(backgrounds[i].Key, popup)) {
				if (backgrounds[i].Value != null) {
					Destroy(backgrounds[i].Value);
				}
				backgrounds.RemoveAt(i);
			}
		}
	}

	private GameObject FindBackground(Popup popup) {
		foreach (KeyValuePair<Popup, GameObject> entry in backgrounds) {
			if (ReferenceEquals(entry.Key, popup)) {
				return entry.Value;
			}
		}
		return null;
	}

	private void AddBackground(Popup popup) {
		Transform parent = popup.transform.parent != null ? popup.transform.parent : popupContainer.transform;
		GameObject background = AddChild(parent.gameObject, popup.name + "Background");
		background.transform.localPosition = new Vector3(0f, 0f, popup.transform.localPosition.z + kDepthStep / 2f);
		BoxCollider collider = background.AddComponent<BoxCollider>();
		collider.size = new Vector3(kBackgroundSize, kBackgroundSize, 1f);
		UIEventListener.Get(background).onClick = popup.TappedBackground;
		background.SetActive(popup.gameObject.activeInHierarchy);
		backgrounds.Add(new KeyValuePair<Popup, GameObject>(popup, background));
	}

	void LateUpdate() {
		for (int i = backgrounds.Count - 1; i >= 0; i--) {
			Popup popup = backgrounds[i].Key;
			GameObject background = backgrounds[i].Value;
			if (popup == null || background == null) {
				DestroyBackground(popup);
			} else if (background.activeSelf != popup.gameObject.activeInHierarchy) {
				background.SetActive(popup.gameObject.activeInHierarchy);
			}
		}
	}
}
