/*
 * Holds the current timed special offers, decides which one of each kind is visible, and records
 * which ones were bought. InitOffers builds offers from server hashes through FromHash, moves
 * their server times onto the local clock, and restarts C_UseOffers. C_UseOffers registers
 * purchase-backed offers with Purchases before they may show, then starts one expiry timer per
 * visible offer. Bought ids live in the RegistryGame special-offers node, and the purchase-success
 * and ship-buy messages add to it. Any change in what GetSpecialOffer would return is announced
 * with OfferChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Vellatix;
using UnityEngine;

public class SpecialOffers : MonoBehaviour
{
    public enum EventType
    {
        OfferChanged
    }

    private static SpecialOffers _instance;

    private SpecialOffer[] _offers;
    /// <summary>
    /// Stays false while purchase-backed offers are being registered, and GetSpecialOffer hides
    /// every IRealPurchase offer until C_UseOffers sets it to true.
    /// </summary>
    private bool _offerRegistred;

    public static SpecialOffers instance { get { return _instance; } }

    public IEnumerable<SpecialOffer> offers { get { return _offers; } }

    private void Awake()
    {
        MonoBehaviourUtils.CheckGlobalInstance(this, ref _instance);
    }

    private void OnEnable()
    {
        Messenger.AddListener<IRealPurchase>(Purchases.EventType.PurchaseSuccess, OnPurchaseSuccess);
        Messenger.AddListener<ShipInfo>(Profile.EventType.ShipBuy, OnShipBuy);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<IRealPurchase>(Purchases.EventType.PurchaseSuccess, OnPurchaseSuccess);
        Messenger.RemoveListener<ShipInfo>(Profile.EventType.ShipBuy, OnShipBuy);
    }

    /// <summary>
    /// Only purchases that are themselves special offers count, and the id is saved at once so the
    /// offer stays hidden after a restart.
    /// </summary>
    private void OnPurchaseSuccess(IRealPurchase purchase)
    {
        var offer = purchase as SpecialOffer;
        if (offer == null)
            return;

        var registry = RegistryGame.GetSpecialOffersData();
        registry.Add(offer.id);
        RegistryGame.SaveGlobalData();

        Messenger.Invoke(EventType.OfferChanged);
    }

    private void OnShipBuy(ShipInfo info)
    {
        // Only the ship offer that GetSpecialOffer currently returns is considered, so an expired
        // or already bought offer is never recorded twice.
        var offer = GetSpecialOffer<SpecialOfferShip>();
        if (offer == null)
            return;

        if (offer.itemId != info.name)
            return;

        var registry = RegistryGame.GetSpecialOffersData();
        registry.Add(offer.id);
        RegistryGame.SaveGlobalData();        

        Messenger.Invoke(EventType.OfferChanged);
    }

    public IEnumerable<string> GetBoughtOffers()
    {
        // Bought ids are read back as the names of the special-offers node's children.
        var boughtList = RegistryGame.GetSpecialOffersData();
        return boughtList.children.Select((c) => c.name);
    }

    /// <summary>
    /// Returns the first offer of type T only while it is visible: a purchase offer must be
    /// registered, a time-limited offer (timeLimit above zero) must not be past localEndAt, and its
    /// id must not be bought; otherwise it returns null.
    /// </summary>
    public T GetSpecialOffer<T>() where T : SpecialOffer
    {
        if (_offers == null)
            return null;

        var offer = _offers.SelectOfType<T>().FirstOrDefault();
        if(offer == null)
            return null;

        if(offer is IRealPurchase && !_offerRegistred)
            return null;

        if(offer.timeLimit > 0 && DateTime.Now > offer.localEndAt)
            return null;

        if (GetBoughtOffers().Contains(offer.id))
            return null;

        return offer;
    }

    public void InitOffers(IEnumerable<Vellatix.Hash> offers, DateTime serverTime, DateTime localTime)
    {
        Debug.Log("Init offers with server time: " + serverTime + "\n" + offers.PrintAll());

        // This is the device clock's offset from the server: with server 12:00 and local 12:05, dt
        // is five minutes, so a serverEndAt of 13:00 becomes a localEndAt of 13:05, and checks
        // against DateTime.Now still hold on a skewed clock.
        var dt = localTime - serverTime;
        _offers = offers.Select(FromHash).SelectNotNull().Select((offer) =>
        {
            offer.localStartedAt = offer.serverStartedAt + dt;
            offer.localEndAt = offer.serverEndAt + dt;
            return offer;
        }).ToArray();

        // Stops the timers and any registration still running from an earlier call before starting
        // over with the new set.
        StopAllCoroutines();
        StartCoroutine(C_UseOffers());
    }

    private IEnumerator C_UseOffers()
    {
        Messenger.Invoke(EventType.OfferChanged);

        var offerPurchases = _offers.SelectOfType<IRealPurchase>().ToArray();
        if(offerPurchases.Length > 0)
        {
            _offerRegistred = false;

            Debug.Log("Wait for purchases");
            var purchases = Purchases.instance;
            // Registration must wait until Purchases is initialised and not busy with another
            // registration.
            while (!purchases.isInited || purchases.isRegistering)
                yield return null;

            Debug.Log("Wait for register purchase");
            yield return this.StartWaitForActionCallback((Action<IRealPurchase[]> callback) =>
            {
                purchases.RegisterPurchases(offerPurchases, callback);
            }, 30f, new IRealPurchase[0], (IRealPurchase[] registredPurchases) =>
            {
                Debug.Log("Register special offer purchases result: " + registredPurchases.PrintAll(p => p.name));
            });

            // Set whatever the registration result was; the result is only logged.
            _offerRegistred = true;
            Messenger.Invoke(EventType.OfferChanged);
        }
        else
        {
            _offerRegistred = true;
        }

        // Timers start only for offers visible at this point, so an offer with no time limit, or
        // one already bought, gets none.
        StartCoroutine(CoUpdateTime(GetSpecialOffer<SpecialOfferShip>()));
        StartCoroutine(CoUpdateTime(GetSpecialOffer<SpecialOfferPurchase>()));
    }

    /// <summary>
    /// For a time-limited offer, polls once per frame until localEndAt passes, then fires
    /// OfferChanged so listeners drop the expired offer.
    /// </summary>
    private IEnumerator CoUpdateTime(SpecialOffer offer)
    {
        if (offer == null || (offer.timeLimit > 0 && DateTime.Now > offer.localEndAt) || GetBoughtOffers().Contains(offer.id))
            yield break;

        if (offer.timeLimit > 0)
        {
            Debug.Log("Wait special offer time: " + (offer.localEndAt - DateTime.Now));
            while (DateTime.Now < offer.localEndAt)
                yield return null;

            Messenger.Invoke(EventType.OfferChanged);
        }
    }

    public static SpecialOffer FromHash(Vellatix.Hash hash)
    {
        int type;
        // A hash without "type" falls back to 0, a purchase offer paid in the money resource; 1
        // uses the spec resource and 2 makes a ship offer.
        hash.TryGet("type", out type, 0);

        switch (type)
        {
            case 0:
                return new SpecialOfferPurchase(hash, Profile.instance.moneyGameResource);
            case 1:
                return new SpecialOfferPurchase(hash, Profile.instance.specGameResource);
            case 2:
                return new SpecialOfferShip(hash);

            default:
                Debug.LogError("Unknown SpecialOffer type: " + type + "\n" + hash);
                return null;
        }
    }
}
