/*
 * Draws one row per registered social, stacked down the screen. Each row shows a label while the
 * social initializes, a login button while logged out, and a logout button while logged in. Button
 * position and size are screen fractions clamped to pixel limits.
 */
using UnityEngine;

using System;
using System.Linq;

using P31;

using Vellatix;
using Vellatix.Social;

using Object = UnityEngine.Object;

public class SocialLoginTestingModule : MonoBehaviour
{
	#region Inspector Variables

	[SerializeField] Vector2 _positon;
	[SerializeField] float _buttonWidth;
	[SerializeField] float _buttonHeight;
	[SerializeField] int _minButtonWidth;
	[SerializeField] int _minButtonHeight;
	[SerializeField] int _maxButtonWidth;
	[SerializeField] int _maxButtonHeight;

	#endregion

	#region Nonserialized Variables

	ISocial[] _socials;

	#endregion

	#region Methods

	void Start()
	{
		// The list is captured once at Start, so socials registered later get no row.
		_socials = SocialPlatforms.GetSocials().ToArray();
	}

	/// <summary>
	/// Height 720 with _buttonHeight 0.05 gives 36, which a minimum of 40 raises to 40; each row
	/// then moves down by that height.
	/// </summary>
	void OnGUI()
	{
		float buttonWidth = Mathf.Clamp(
			Screen.width * _buttonWidth, _minButtonWidth, _maxButtonWidth
			);
		float buttonHeight = Mathf.Clamp(
			Screen.height * _buttonHeight, _minButtonHeight, _maxButtonHeight
			);

		Vector2 buttonPos = _positon;
		buttonPos.x *= Screen.width;
		buttonPos.y *= Screen.height;

		foreach(ISocial social in _socials)
		{
			var rect = new Rect(buttonPos.x, buttonPos.y,
				buttonWidth, buttonHeight
				);
			buttonPos.y += buttonHeight;

			SocialPlatformInfo info = social.platformInfo;
			if(!social.isInitialized)
			{
				GUI.Label(rect, info.name + " is initializing...");
			}
			else if(!social.isLoggedIn)
			{
				if(GUI.Button(rect, info.name + " login"))
				{
					social.Login();
				}
			}
			else if(GUI.Button(rect, info.name + " logout"))
			{
				social.Logout();
			}
		}
	}
	#endregion
}
