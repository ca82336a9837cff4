/*
 * A buy button that shows a price with the paying resource's icon. On click it sends its message
 * when the price is covered, and otherwise opens the purchase offer for money or for the special
 * resource.
 */
using UnityEngine;

public class UIBuyButtonView : MonoBehaviour
{
	[SerializeField]
	UISprite _sprite;

	[SerializeField]
	UILabel _priceLabel;

	[SerializeField]
	int _price;

	[SerializeField]
	GameResourceInfo _gr;

	public bool disableCheckPrice;

	public GameObject reciever;

	public string message = "Buy";

	void Awake()
	{
		UpdateView();
	}

	public void SetPrice(int price)
	{
		_price = price;
		UpdateView();
	}

	public void SetPrice(int price, GameResourceInfo gr)
	{
		_price = price;
		_gr = gr;
		UpdateView();
	}

	void UpdateView()
	{
		_priceLabel.text = _price.ToString();
		if (_gr != null)
		{
			UIGameUtils.UpdateSpriteByAsset(_sprite, _gr);
		}
	}

	public void OnClick()
	{
		if (_gr == null)
		{
			// With no resource set, the price is never checked and the message is always sent.
			Send();
			return;
		}
		// disableCheckPrice skips the balance check. Otherwise a price of 50 with 30 on hand sends
		// nothing and opens the purchase offer instead.
		if (_gr.now >= _price || disableCheckPrice)
		{
			Send();
			return;
		}
		Profile profile = Profile.instance;
		if (_gr == profile.moneyGameResource)
		{
			UIGame.instance.ShowGetMoreMoney();
		}
		else if (_gr == profile.specGameResource)
		{
			UIGame.instance.ShowGetMoreSpecRes();
		}
		else
		{
			Debug.LogWarning("Unknown resource");
		}
	}

	void Send()
	{
		// The message goes to reciever, or to this object when none is set.
		GameObjectUtils.SendToReceiverOrSelf(gameObject, reciever, message);
	}
}
