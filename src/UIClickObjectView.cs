/*
 * Places a marker at a world position through the 3D container and shows a label beside it, hiding
 * the label when the message is null or empty.
 */
using UnityEngine;

public class UIClickObjectView : MonoBehaviour
{
	[SerializeField]
	private UILabel _messageLabel;

	[SerializeField]
	private GameObject _messageRoot;

	[SerializeField]
	private UI3DContainer _3DContainer;

	public void SetData(Vector3 position, string message)
	{
		_3DContainer.SetTarget(position);
		if (string.IsNullOrEmpty(message))
		{
			GameObjectUtils.ChangeActive(_messageRoot, false);
		}
		else
		{
			GameObjectUtils.ChangeActive(_messageRoot, true);
			_messageLabel.text = message;
		}
	}
}
