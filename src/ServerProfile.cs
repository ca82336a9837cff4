/*
 * Holds the player profile shared with the server. Header fields sit at the top level, while
 * ships, money, special resource and experience sit in the data hash. Ships are packed as
 * 'name|skillsLevel' records joined by ';'. Decode reads appVersion from data before parsing them,
 * since the parser accepts only versions 0, 1 and 2. identities is a four-slot array, and the
 * device, Facebook, Game Center and Google properties address it by position.
 */
using Vellatix;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ServerProfileShip {
	public ShipInfo	shipInfo;
	public int		skillsLevel;
}

[Serializable]
public class ServerProfile : ICodingJsonHash, IDecodingJsonHash {
	//header
	public int			appVersion;
	public string		id;
	public string[]		identities;
	public string		userName;
	public int			level;
	public int			victories;
	
	public ServerProfileShip[]	ships;

	public int			money;
	public int			specialResource;
	public int			experience;

	public string 		countryCode;
	public bool			banned;

	/// <summary>
	/// Kept whole between Decode and Encode, so keys a subclass or the server placed here travel
	/// back.
	/// </summary>
	public Hash				data				= new Hash();

	public ServerProfile(){}

	public ServerProfile(Hash hash) {
		Decode(hash);
	}

	public int maxSteelMoney {
		get {
			// Ten percent of money, held between 200 and 500: 3000 gives 300, 1000 gives 200 and
			// 8000 gives 500.
			return (int)Mathf.Clamp(money * 0.1f, 200f, 500f);
		}
	}

	public int maxSteelSpecResources {
		get {
			return 3;
		}
	}

	/// <summary>
	/// These accessors index identities directly; Decode defaults it to four null slots when the
	/// key is absent.
	/// </summary>
	public string deviceId {
		get {
			return identities[0];
		}
		set {
			identities[0] = value;
		}
	}

	public string facebookId {
		get {
			return identities[1];
		}
		set {
			identities[1] = value;
		}
	}

	public string gamecenterId {
		get {
			return identities[2];
		}
		set {
			identities[2] = value;
		}
	}

    public string googleId
    {
        get
        {
            return identities[3];
        }
        set
        {
            identities[3] = value;
        }
    }

	static public string ShipsToString(IEnumerable<ServerProfileShip> ships) {
		var sb = new StringBuilder(50);
		bool needSeparator = false;
		foreach (var ship in ships) {
			if (needSeparator) sb.Append(';');
			sb.Append(ship.shipInfo.name);
			sb.Append('|');
			sb.Append(ship.skillsLevel);
			needSeparator = true;
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Names with no ShipInfo asset are skipped; any other app version logs an error and returns
	/// null.
	/// </summary>
	static public ServerProfileShip[] ShipsFromString(int appVersion, string s){
		if ((appVersion == 1) || (appVersion == 0) || (appVersion == 2)){
			var shipsList = new List<ServerProfileShip>();
			
			var records = s.Split(';');
			foreach(var record in records) {
				var fields = record.Split('|');
				var shipInfo = Assets.GetItem<ShipInfo>(fields[0]);
				if (shipInfo != null) {
					var skillLevel = Convert.ToInt32(fields[1]);
					shipsList.Add(new ServerProfileShip {shipInfo = shipInfo, skillsLevel = skillLevel});
				}
			}
			return shipsList.ToArray();
		} else Debug.LogError("string is unsupportable");
		return null;
	}
	
	public virtual void Decode(Hash hash) {
		// _id is read here, but Encode does not write it back.
		hash.TryGet("_id", out id, null);
		hash.TryGet("identities", out identities, new string[4]);
		
		hash.TryGet("userName", out userName, null);
		hash.TryGet("level", out level, 0);
		hash.TryGet("victories", out victories, 0);
		hash.TryGet("banned", out banned, false);

		hash.TryGet("country", out countryCode, null);

		hash.TryGet("data", out data, null);
		
		data.TryGet("appVersion", out this.appVersion, 0);
		
		string sShips;
		data.TryGet("ships", out sShips, null);
		this.ships = ShipsFromString(this.appVersion, sShips);
	    if (ships == null || !ships.Any()) {
	        Debug.LogError("No ships, userId: " + id + " userName: " + userName);
	    }
		
		data.TryGet("money", out money, 0);
		data.TryGet("specialResource", out specialResource, 0);
		data.TryGet("experience", out experience, 0);
	}
	
	public virtual void Encode(Hash hash) {
		hash.Set("identities", identities);
		
		hash.Set("userName", userName);
		hash.Set("level", level);
		hash.Set("victories", victories);

		hash.Set("country", countryCode);

		data.Set("ships", ShipsToString(ships));

		data.Set("appVersion", this.appVersion);
		data.Set("money",  money);
		data.Set("specialResource", specialResource);
		data.Set("experience", experience);
		
		// Set last so it carries the ship and resource values just written, plus whatever a
		// subclass put in data before calling this.
		hash.Set("data", data);
	}
}
