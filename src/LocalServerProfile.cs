/*
 * Extends the shared server profile with local progress: purchases, abilities, skills, cargo, the
 * quest line, battle and travel resources, map position and special-offer statistics. Decode lets
 * the base class read the header and load the data hash first, then reads these fields out of that
 * hash. Encode writes them into data first and calls the base last, because the base is what puts
 * data into the outgoing hash. Lists are packed as 'name|value' records joined by ';', and the
 * parsers read only appVersion 0 or 1, returning an empty array for any other version.
 * Special-offer statistics live in their own child hash beside data.
 */
using Vellatix;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[System.Serializable]
public class LocalServerProfile: ServerProfile {
	public string[]				boughtPurchases;
	
	/// <summary>
	/// Stored in specialOfferStats under "alreadyBought", not in data.
	/// </summary>
	public string[]				boughtOffers;
	
	public int					profileVersion;
	
	// specialOffer
	public int					sessions;
	public float				totalRevenue;
	public int					timePlayed;
	/// <summary>
	/// Kept between Decode and Encode, so any keys it holds beyond the four written here go back to
	/// the server unchanged.
	/// </summary>
	public Hash					specialOfferStats	= new Hash();
	
	public ServerProfileAbility[]	serverAbilities;
	public ServerProfileSkill[]		serverSkills;
	/// <summary>
	/// Quest line text in 'group:quest;group:quest' form, as built by questsToString and read by
	/// QuestLineFromString.
	/// </summary>
	public string					quests;
	public int 						battleRes;
	public int						travelRes;
	
	public int						positionColumn;
	public int 						positionRow;
	public int						positionAngle;
	public ServerProfileCargo[] 	serverCargo;
	
	/// <summary>
	/// Read from the top-level "tmpGoogleQuests" key; Encode does not write it back.
	/// </summary>
	public string[]					gpgsQuests;

	public LocalServerProfile() {}

	public LocalServerProfile(Hash profileHash): base(profileHash) { }

	public override void Decode(Hash hash) {

		// Must run first: it loads data and appVersion, and every read below depends on both.
		base.Decode(hash);

		this.data.TryGet("purchases", out boughtPurchases, new string[]{});
		this.data.TryGet("profileVersion", out this.profileVersion, 0);

		string sAbilities;

		this.data.TryGet("abilities", out sAbilities, null);
		// When the key is missing, the field keeps its previous value; for cargo, an empty string
		// is skipped as well.
		if (sAbilities != null) {
			this.serverAbilities = StringToAbilities(this.appVersion, sAbilities);
		}

		string sSkills;
		
		this.data.TryGet("skills", out sSkills, null);
		if (sSkills != null) {
			this.serverSkills = StringToSkills(this.appVersion, sSkills);
		}

		string sCargo;

		this.data.TryGet("cargo", out sCargo, null);
		if (!string.IsNullOrEmpty(sCargo)) {
			serverCargo = ShipCargoFromString(this.appVersion, sCargo);
		}

		this.data.TryGet("quests", out quests, null);

		this.data.TryGet("battleRes", out this.battleRes, 0);
		this.data.TryGet("travelRes", out this.travelRes, 0);

		this.data.TryGet("positionColumn", out positionColumn, 0);
		this.data.TryGet("positionRow", out positionRow, 0);
		this.data.TryGet("positionAngle", out positionAngle, 0);

		// Read from the top-level hash, not from data.
		specialOfferStats = hash.GetChild("specialOfferStats", true);

		specialOfferStats.TryGet("sessions", out sessions, 0);
		specialOfferStats.TryGet("totalRevenue", out totalRevenue, 0);
		specialOfferStats.TryGet("timePlayed", out timePlayed, 0);
		specialOfferStats.TryGet("alreadyBought", out boughtOffers, new string[]{});

		hash.TryGet("tmpGoogleQuests", out gpgsQuests, new string[]{});
	}

	public override void Encode(Hash hash) {

		// These go into data before base.Encode sets data on the outgoing hash.
		data.Set("purchases", boughtPurchases);
		data.Set("profileVersion", profileVersion);

		data.Set("abilities", AbilitiesToString(serverAbilities));
		data.Set("skills", SkillsToString(serverSkills));
		data.Set("cargo", ShipCargoToString(serverCargo));
		data.Set("quests", quests);

		data.Set("battleRes", battleRes);
		data.Set("travelRes", travelRes);

		data.Set("positionColumn", positionColumn);
		data.Set("positionRow", positionRow);
		data.Set("positionAngle", positionAngle);

		specialOfferStats.Set("sessions", sessions);
		specialOfferStats.Set("totalRevenue", totalRevenue);
		specialOfferStats.Set("timePlayed", timePlayed);
		specialOfferStats.Set("alreadyBought", boughtOffers);
		hash.Set("specialOfferStats", specialOfferStats);

		base.Encode(hash);
	}

	/// <summary>
	/// Writes each ability as 'name|isUnlock' with ';' between records, where needSeparator skips
	/// the separator before the first one; bools append as True or False, which bool.Parse reads
	/// back. Example: A unlocked and B locked give 'A|True;B|False'.
	/// </summary>
	public static string AbilitiesToString(ServerProfileAbility[] abilities){
		bool needSeparator = false;
		var sb = new StringBuilder();
		foreach(var sa in abilities){
			if (needSeparator) sb.Append(";");
			sb.Append(sa.ability.name); 
			sb.Append("|"); 
			sb.Append(sa.isUnlock);
			needSeparator = true;
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Records whose name matches no AAbility asset are dropped.
	/// </summary>
	public static ServerProfileAbility[] StringToAbilities(int appVersion, string sAbilities){
		var abilities = new List<ServerProfileAbility>();
		
		if ((appVersion == 1) || (appVersion == 0)){
			var ss = sAbilities.Split(';');
			foreach(var s in ss){
				var info = s.Split('|');
				var ai = Assets.GetItem<AAbility>(info[0]);
				if (ai != null)	abilities.Add(new ServerProfileAbility(){ability = ai, isUnlock = bool.Parse(info[1])});
			}
		}
		
		return abilities.ToArray();
	}
	
	/// <summary>
	/// Same layout as abilities with the level as the value. Example: skill S at level 3 gives
	/// 'S|3'.
	/// </summary>
	public static string SkillsToString(ServerProfileSkill[] skills){
		bool needSeparator = false;
		var sb = new StringBuilder();
		foreach(var ss in skills){
			if (needSeparator) sb.Append(";");
			sb.Append(ss.skill.name); 
			sb.Append("|"); 
			sb.Append(ss.level);
			needSeparator = true;
		}
		return sb.ToString();
	}
	
	public static ServerProfileSkill[] StringToSkills(int appVersion, string sSkills){
		var skills = new List<ServerProfileSkill>();
		
		if ((appVersion == 1) || (appVersion == 0)){
			var ss = sSkills.Split(';');
			foreach(var s in ss){
				var info = s.Split('|');
				var ski = Assets.GetItem<ASkill>(info[0]);
				if (ski != null)	skills.Add(new ServerProfileSkill(){skill = ski, level = int.Parse(info[1])});
			}
		}
		return skills.ToArray();
	}
	
	/// <summary>
	/// Records with count zero or less are skipped, and needSeparator turns true only after a record
	/// is written, so no stray ';' appears. Example: counts 5, 0 and 3 give 'X|5;Z|3'.
	/// </summary>
	public static string ShipCargoToString(ServerProfileCargo[] cargos){
		var sb = new StringBuilder(50);
		bool needSeparator = false;
		foreach (var cargo in cargos){
			if (cargo.count <= 0) continue;
			
			if (needSeparator) sb.Append(";");
			sb.Append(cargo.goodInfo.name); 
			sb.Append("|"); 
			sb.Append(cargo.count.ToString());
			needSeparator = true;
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Records whose name matches no GoodInfo asset are dropped, as in the ability and skill parsers.
	/// </summary>
	public static ServerProfileCargo[] ShipCargoFromString(int appVersion, string cargoString){
		var cargoList = new List<ServerProfileCargo>();
		
		if ((appVersion == 1) || (appVersion == 0)){
			if (!string.IsNullOrEmpty(cargoString)){
				var cargos = cargoString.Split(';');

				foreach (var cs in cargos){
					var info = cs.Split('|');
					var gi = Assets.GetItem<GoodInfo>(info[0]);
					if (gi != null)	cargoList.Add(new ServerProfileCargo(){goodInfo = gi, count = int.Parse(info[1])});
				}
			}
		}
		
		return cargoList.ToArray();
	}
	
	/// <summary>
	/// For each quest group marked sync, records the last completed quest as 'group:quest'; groups
	/// whose first quest is not completed are left out. Example: G1 done up to Q3 and G2 not
	/// started give 'G1:Q3'.
	/// </summary>
	public static string questsToString {
		get {
			StringBuilder str = new StringBuilder();
			
			var questGroups = from g in Assets.GetItems<QuestGroupInfo>() where g.sync == true select g;
			
			bool needSeparator = false;
			foreach(var g in questGroups) {
				var q = GetLastCompletedFromGroup(g);
				if (q != null) {
					if (needSeparator) str.Append(";");
					str.Append(string.Format("{0}:{1}", g.name, q.name));
					needSeparator = true;
				}
			}
			
			return str.ToString();
		}
	}
	
	/// <summary>
	/// Walks the treeHeight-sorted list from its first entry while quests stay completed and
	/// returns the last completed one before the first quest that is not. Returns null when the
	/// first entry is not completed. Example: Completed, Completed, Undone returns the second
	/// quest.
	/// </summary>
	private static QuestInfo GetLastCompletedFromGroup(QuestGroupInfo group) {
		var questTree = group.quests.SortToList(q => q.treeHeight);

		int index = 0;
		QuestInfo current = questTree[index];
		
		if (current.state != QuestState.Completed) {
			return null;
		}
		
		while (current != null && ++index < questTree.Count) {
			var quest = questTree[index];
			if (quest.state == QuestState.Completed)
				current = quest;
			else
				return current;
		}
		
		return current;
	}
	
	/// <summary>
	/// Reverses questsToString. Example: 'G1:Q3;G2:Q7' gives G1 to Q3 and G2 to Q7. Null or empty
	/// input returns an empty dictionary, and a repeated group name makes Dictionary.Add throw.
	/// </summary>
	public static Dictionary<string, string> QuestLineFromString(string questString) {
		var dict = new Dictionary<string, string>();		
		
		if (string.IsNullOrEmpty(questString)) {
			return dict;
		}
		
		var ss = questString.Split(';');
		foreach(var s in ss) {
			if (!string.IsNullOrEmpty(s)) {
				var questEntry = s.Split(':');
				dict.Add(questEntry[0], questEntry[1]);
			}
		}
		
		return dict;
	}
}
