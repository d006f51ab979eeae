// Stand-in for NGUI's widgets and containers: UIWidget, UILabel, UISprite (sliced/filled), UITexture, UIAtlas, UIFont, UIPanel, UIRoot, UIAnchor.
using System;
using System.Text;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	Color mColor = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Transform cachedTransform { get { return transform; } }

	/// <summary>Size in local units before the transform's scale (NGUI widgets take their size from localScale).</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Offset of the widget's bottom-left corner from its pivot, in relative units.</summary>
	internal Vector2 pivotOffset
	{
		get
		{
			int p = (int)pivot;
			return new Vector2(p % 3 == 0 ? 0f : p % 3 == 1 ? -0.5f : -1f, p / 3 == 0 ? -1f : p / 3 == 1 ? -0.5f : 0f);
		}
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	public int lineWidth;
	UIFont mFont;

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public UIFont font
	{
		get
		{
			if (mFont == null) mFont = NGUITools.Find<UIFont>(gameObject) ?? gameObject.AddComponent<UIFont>();
			return mFont;
		}
	}

	/// <summary>Text word-wrapped to lineWidth (characters are taken as half the font size wide).</summary>
	public string processedText
	{
		get
		{
			float size = Mathf.Abs(transform.localScale.x);
			int max = lineWidth > 0 && size > 0f ? Mathf.Max(1, (int)(lineWidth / (size * 0.5f))) : int.MaxValue;
			StringBuilder sb = new StringBuilder();
			foreach (string line in mText.Split('\n'))
			{
				if (sb.Length > 0) sb.Append('\n');
				int len = 0;
				foreach (string word in line.Split(' '))
				{
					if (len > 0 && len + 1 + word.Length > max) { sb.Append('\n'); len = 0; }
					else if (len > 0) { sb.Append(' '); len++; }
					sb.Append(word);
					len += word.Length;
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>Printed size in font-size units: x is the longest line (half a unit a character), y the line count.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = processedText.Split('\n');
			int w = 0;
			foreach (string l in lines) w = Math.Max(w, l.Length);
			return new Vector2(w * 0.5f, lines.Length);
		}
	}
}

public class UIFont : MonoBehaviour
{
	public int verticalSpacing;
}

public class UIAtlas : MonoBehaviour
{
}

public class UISprite : UIWidget
{
	public string spriteName;
	public UIAtlas atlas { get; set; }
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
	public bool invert;
}

public class UITexture : UIWidget
{
	Texture mTex;
	Material mMat;
	Shader mShader;

	/// <summary>The material's texture when there is a material, as NGUI draws the texture through it.</summary>
	public Texture mainTexture
	{
		get { return mMat != null ? mMat.mainTexture : mTex; }
		set { mTex = value; if (mMat != null) mMat.mainTexture = value; }
	}

	/// <summary>Created on first use (with the shader set, or the usual transparent one) holding the current texture.</summary>
	public Material material
	{
		get
		{
			if (mMat == null)
			{
				mMat = new Material(mShader != null ? mShader : Shader.Find("Unlit/Transparent Colored"));
				mMat.mainTexture = mTex;
			}
			return mMat;
		}
		set { mMat = value; if (value != null && value.mainTexture == null) value.mainTexture = mTex; }
	}

	public Shader shader
	{
		get { return mMat != null ? mMat.shader : mShader; }
		set { mShader = value; if (mMat != null) mMat.shader = value; }
	}
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange;
	public Vector2 clipSoftness = new Vector2(40f, 40f);
	public bool widgetsAreStatic;

	public void Refresh()
	{
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	int activeHeight { get { return Mathf.Clamp(Screen.height, minimumHeight, Mathf.Max(minimumHeight, maximumHeight)); } }

	/// <summary>Virtual pixels per screen pixel.</summary>
	public float pixelSizeAdjustment { get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; } }

	/// <summary>As NGUI's: the UI's pixels fit the orthographic camera's two world units of height.</summary>
	void Update()
	{
		float size = 2f / activeHeight;
		transform.localScale = new Vector3(size, size, size);
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
	public Camera uiCamera { get; set; }
}
