// Stand-in for NGUI 2.x (Tasharen Entertainment's UI plug-in): only the widgets and members the
// game uses. The widgets hold what is set on them and draw nothing; UIRoot scales the UI as NGUI's does.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the drawn widgets (label, sprite, texture); draws nothing.</summary>
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
}

public class UILabel : UIWidget
{
	/// <summary>Raised whenever any label's text changes, so a host can print what the game shows.</summary>
	public static event Action<UILabel> textChanged;

	[SerializeField] private string mText = "";
	public UIFont font;

	public string text
	{
		get { return mText; }
		set
		{
			var v = value ?? "";
			if (v == mText) return;
			mText = v;
			var handler = textChanged;
			if (handler != null) handler(this);
		}
	}
}

public class UISprite : UIWidget
{
	[SerializeField] private UIAtlas mAtlas;
	[SerializeField] private string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}
}

public class UITexture : UIWidget
{
	[SerializeField] private Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}

public class UIPanel : MonoBehaviour
{
	/// <summary>Clipping rectangle: x, y = centre, z, w = size.</summary>
	[SerializeField] private Vector4 mClipRange = Vector4.zero;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}

public class UISlider : MonoBehaviour
{
	/// <summary>Receives functionName with the new value; when null the slider's own object does.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	[SerializeField] private float rawValue = 1f;

	/// <summary>Setting a different value (clamped to 0..1) sends functionName(float) as NGUI 2 does.</summary>
	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			var v = Mathf.Clamp01(value);
			if (v == rawValue) return;
			rawValue = v;
			if (string.IsNullOrEmpty(functionName)) return;
			var target = eventReceiver != null ? eventReceiver : gameObject;
			target.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIFont : MonoBehaviour
{
	[SerializeField] private UIFont mReplacement;

	/// <summary>Labels using this font draw with the replacement; a font never replaces itself.</summary>
	public UIFont replacement
	{
		get { return mReplacement; }
		set { mReplacement = value == this ? null : value; }
	}
}

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	public List<Sprite> spriteList = new List<Sprite>();

	/// <summary>Size given to a sprite the atlas does not hold (art is missing here): square.</summary>
	public static Rect placeholderRect = new Rect(0f, 0f, 64f, 64f);

	/// <summary>
	/// The named sprite. A name the atlas does not hold gets a blank square placeholder sprite,
	/// added to the list, since the atlases' art is not shipped.
	/// </summary>
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (var s in spriteList)
			if (s != null && s.name == name) return s;
		var sprite = new Sprite { name = name, outer = placeholderRect, inner = placeholderRect };
		spriteList.Add(sprite);
		return sprite;
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	/// <summary>As NGUI's fixed-size root: the UI's units are pixels of a screen manualHeight high.</summary>
	void Update()
	{
		float size = 2f / manualHeight;
		transform.localScale = new Vector3(size, size, size);
	}
}

/// <summary>NGUI's event camera, put beside a Camera; it sends no events here.</summary>
public class UICamera : MonoBehaviour
{
}
