using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Real-money purchases over a billing store. Products must be registered with the store before
/// they can be bought. A paid purchase is recorded in the purchases data (a child named after it),
/// used, and announced with PurchaseSuccess.
///
/// There is no real billing here: the default store (UnpaidStore) accepts every product but answers
/// every purchase as unpaid, so nothing is ever given for free. Only a test may make a purchase paid,
/// by setting its own store and calling Buy.
/// </summary>
public class Purchases : MonoBehaviour
{
	public enum EventType
	{
		PurchaseSuccess = 0,
	}

	/// <summary>
	/// The billing service as Purchases uses it.
	/// </summary>
	public interface IStore
	{
		void Init(Action<bool> completed);

		/// <summary>
		/// Answers with the products the store knows.
		/// </summary>
		void Register(string[] products, Action<string[]> completed);

		/// <summary>
		/// Answers whether the product was paid.
		/// </summary>
		void Purchase(string product, bool consumable, Action<bool> completed);
	}

	/// <summary>
	/// The default store: knows every product, never takes a payment.
	/// </summary>
	public class UnpaidStore : IStore
	{
		public void Init(Action<bool> completed)
		{
			completed(true);
		}

		public void Register(string[] products, Action<string[]> completed)
		{
			completed(products);
		}

		public void Purchase(string product, bool consumable, Action<bool> completed)
		{
			completed(false);
		}
	}

	static Purchases _instance;

	IStore _store = new UnpaidStore();
	bool _isInited;
	bool _isRegistering;

	public static Purchases instance { get { return _instance; } }

	public bool isInited { get { return _isInited; } }

	public bool isRegistering { get { return _isRegistering; } }

	/// <summary>
	/// Setting a store initialises it again.
	/// </summary>
	public IStore store
	{
		get { return _store; }
		set
		{
			_store = value;
			InitStore();
		}
	}

	void Awake()
	{
		if (!this.CheckGlobalInstance(ref _instance)) return;

		InitStore();
	}

	void InitStore()
	{
		_isInited = false;
		_store.Init(ok => _isInited = ok);
	}

	/// <summary>
	/// Answers with the purchases the store accepted.
	/// </summary>
	public void RegisterPurchases(IRealPurchase[] purchases, Action<IRealPurchase[]> callback)
	{
		_isRegistering = true;

		var names = new string[purchases.Length];
		for (int i = 0; i < purchases.Length; ++i)
		{
			names[i] = purchases[i].name;
		}

		_store.Register(names, known =>
		{
			_isRegistering = false;

			var registered = new List<IRealPurchase>();
			foreach (var p in purchases)
			{
				if (Array.IndexOf(known, p.name) >= 0)
				{
					registered.Add(p);
				}
			}

			callback(registered.ToArray());
		});
	}

	/// <summary>
	/// Asks the store to sell the purchase; only a paid answer gives it.
	/// </summary>
	public void Buy(IRealPurchase purchase)
	{
		_store.Purchase(purchase.name, purchase.isConsumable, paid =>
		{
			if (!paid)
			{
				Debug.Log("Purchase not paid: " + purchase.name);
				return;
			}

			RegistryGame.GetPurchasesData().Add(purchase.name);
			RegistryGame.SaveGlobalData();

			purchase.Use();
			Messenger.Invoke<IRealPurchase>(EventType.PurchaseSuccess, purchase);
		});
	}
}
