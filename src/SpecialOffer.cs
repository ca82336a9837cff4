/*
 * Timed offers read from a server hash: prices, a reward, a start time and a length in seconds,
 * from which the end time is derived. The purchase kind is a consumable real-money item named by
 * itemId, and using it adds the reward to its target resource. The ship kind looks up its ship and
 * takes oldPrice from it.
 */
using Vellatix;
using System;

public abstract class SpecialOffer {
	public string id;
	public string itemId;
	public string description;
	public float oldPrice;
	public float newPrice;
	public int reward;
	public int timeLimit;
	
	public DateTime serverStartedAt;
	public DateTime serverEndAt;
	
	public DateTime localStartedAt;
	public DateTime localEndAt;

    public SpecialOffer(Hash hash)
    {
        hash.TryGet("id", out id, null);
        hash.TryGet("itemId", out itemId, null);
        hash.TryGet("description", out description, null);
        hash.TryGet("oldPrice", out oldPrice, 0);
        hash.TryGet("newPrice", out newPrice, 0);
        hash.TryGet("reward", out reward, 0);
        hash.TryGet("timeLimit", out timeLimit, 0);
        hash.TryGet("startedAt", out serverStartedAt, new DateTime());
        // Example: timeLimit 3600 ends one hour after serverStartedAt; a missing start stays at
        // DateTime's default value.
        serverEndAt = serverStartedAt + TimeSpan.FromSeconds(timeLimit);
    }
}

public class SpecialOfferPurchase: SpecialOffer, IRealPurchase {
	public GameResourceInfo 	targetResource;

	public SpecialOfferPurchase(Hash hash, GameResourceInfo targetResource):base(hash) {
		this.targetResource = targetResource;
	}

	public bool isConsumable {
		get {
			return true;
		}
	}

	public string name {
		get {
			return itemId;
		}
	}

	public float realPrice {
		get {
			return newPrice;
		}
	}

	public void Use() {
		targetResource.now += reward;	
	}
}

public class SpecialOfferShip: SpecialOffer {
	public ShipInfo targetShipInfo;
	
	public SpecialOfferShip(Hash hash): base(hash) {
		targetShipInfo = Assets.GetItem<ShipInfo>(itemId);
		oldPrice = targetShipInfo.price;
	}
}
