using UnityEngine;

/// <summary>
/// Shows a texture downloaded from a URL (through URLTextureLoader's cache) on the UITexture of its
/// object.
/// </summary>
public class URLTexture : MonoBehaviour
{
	public delegate void OnLoaded(Texture texture);

	/// <summary>
	/// defaultTexture shows while loading and stands in for a failed image; onLoaded gets the
	/// texture shown, and is not called when there is none.
	/// </summary>
	public void SetTexture(string url, Texture2D defaultTexture = null, bool makePixelPerfect = false, OnLoaded onLoaded = null)
	{
		UITexture uiTexture = GetComponent<UITexture>();
		if (defaultTexture != null) uiTexture.mainTexture = defaultTexture;
		URLTextureLoader.Instance.Load(url, delegate(Texture2D texture) {
			if (texture == null) texture = defaultTexture;
			if (texture != null) {
				uiTexture.mainTexture = texture;
				if (makePixelPerfect) uiTexture.MakePixelPerfect();
			}
			if (onLoaded != null && texture != null) onLoaded(texture);
		}, defaultTexture);
	}
}
