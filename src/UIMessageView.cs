/*
 * The view of the message and question frames. UIGame passes the text, the header, then the
 * accept command and, for a question, the decline command (either may be null); a texture or
 * other arguments may follow. The frame's buttons send Accept or Decline: the frame closes, then
 * the chosen command runs.
 */
using UnityEngine;

public class UIMessageView : MonoBehaviour
{
	[SerializeField]
	UILabel _text;

	[SerializeField]
	UILabel _header;

	object[] _args = new object[0];

	void OnParams(object[] args)
	{
		_args = args;
		Refresh();
	}

	/// <summary>
	/// Shows the text and header of the last parameters (UIGame sends it when it reuses the frame).
	/// </summary>
	void Refresh()
	{
		_text.text = _args.Length > 0 ? _args[0] as string : null;
		_header.text = _args.Length > 1 ? _args[1] as string : null;
	}

	void Accept()
	{
		Answer(2);
	}

	void Decline()
	{
		Answer(3);
	}

	void Answer(int index)
	{
		GetComponent<UIFrame>().Hide();
		CodingCommand command = _args.Length > index ? _args[index] as CodingCommand : null;
		if (command != null)
		{
			command.Execute();
		}
	}
}
