/*
 * Draws a column of buttons, one per save text asset. Pressing one parses that save's JSON, copies
 * it into the stored profile data, saves it and continues the profile. ExecuteInEditMode makes the
 * buttons draw in the editor as well.
 */
using UnityEngine;

using System;

using P31;

using Json = Node;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class LoadProfileTestingModule : MonoBehaviour
{
	#region Inspector Variables

	[SerializeField] TextAsset[] _saves = null;
	[SerializeField] Vector2 _positon;
	[SerializeField] float _buttonWidth;
	[SerializeField] float _buttonHeight;
	[SerializeField] int _minButtonWidth;
	[SerializeField] int _minButtonHeight;
	[SerializeField] int _maxButtonWidth;
	[SerializeField] int _maxButtonHeight;

	#endregion

	#region Methods

	/// <summary>
	/// Position and size are fractions of the screen, and sizes are clamped to pixel limits: width
	/// 1280 with _buttonWidth 0.2 gives 256, clamped to a max of 200. Each button sits directly
	/// below the previous one.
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

		foreach(TextAsset textAsset in _saves)
		{
			var rect = new Rect(buttonPos.x, buttonPos.y,
				buttonWidth, buttonHeight
				);
			buttonPos.y += buttonHeight;

			if(GUI.Button(rect, "Load " + textAsset.name))
			{
				LoadProfile(textAsset);
			}
		}
	}

	void LoadProfile(TextAsset textAsset)
	{
		var profileData = RegistryGame.LoadProfileData();
		var save = Json.FromJson(textAsset.text);

		Debug.Log(save);

		// The save's children are copied into the stored data and saved before Continue, so the
		// profile resumes from the loaded save.
		profileData.CopyChildren(save);
		RegistryGame.SaveProfileData();

		Debug.Log("Load profile:\n"
			+ profileData
			);

		Profile.instance.Continue(null);
	}
	#endregion
}
