/*
 * Finds server profiles tied to the player's other accounts and copies one into the running game.
 * CheckFacebookProfile fetches the linked profiles, drops the one from this device, and either
 * shows a selection frame or a not-found splash. It runs once when the first scene is ready and
 * again on the tavern or Facebook events. LoadOnlineProfile instead stores a match in a static
 * field, and the next Start imports it and restarts. Import writes quests, then ships, then the
 * remaining profile values, and Restart saves the result and continues from the saved profile.
 */
using Vellatix;
using Vellatix.Social;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProfileSynchronizer : MonoBehaviour {

	[SerializeField]
	private UIFrameInfo _selectProfileFrame;
    /// <summary>
    /// Static so the profile chosen by LoadOnlineProfile survives until a component instance runs
    /// Start.
    /// </summary>
    private static LocalServerProfile _profileToImport = null;
    /// <summary>
    /// Makes later SceneReady events skip the check.
    /// </summary>
    private bool shownOnStart = false;

    void OnEnable() {
        UIPortTavern.changeProfile += CheckFacebookProfile;
        FacebookSocialMobile.onMeRecieved += CheckFacebookProfile;
        Messenger.AddListener(Scenes.EventType.SceneReady, ShowOnStart); // event
    }

    void OnDisable() {
        UIPortTavern.changeProfile -= CheckFacebookProfile;
        FacebookSocialMobile.onMeRecieved -= CheckFacebookProfile;
        Messenger.RemoveListener(Scenes.EventType.SceneReady, ShowOnStart); // event
    }

    void Start() {
        if (_profileToImport != null) {
            // Cleared after importing so a later Start does not import the same profile again.
            ImportAndRestart(_profileToImport);
            _profileToImport = null;
        }
    }

    private void ShowOnStart() {
        if (!shownOnStart) {
            shownOnStart = true;
            CheckFacebookProfile();
        }
    }
	
	public void CheckFacebookProfile() {
        Action<IEnumerable<LocalServerProfile>> Callback = sps => {
			// identities[0] is the device slot, so the profile from this device is never offered.
			sps = from lsp in sps where lsp.identities[0] != GameServer.identities[0] select lsp;
            if (sps.Count() > 0) {
				UI.instance.Show(_selectProfileFrame, true, sps);
			} else {
				UIGame.instance.AddSplashMessage(TextGame.AnotherProfilesNotFound(), 5f);
			}
		};
		
        MonoBehaviourUtils.StartWaitForActionCallback<IEnumerable<LocalServerProfile>>(this, GameServer.GetProfileForSync, 30f, new List<LocalServerProfile>(), Callback);
    }
    
    public static void Import(LocalServerProfile profile) {
    	ImportQuests(profile);
        ImportShips(profile);
        ImportProfile(profile);
    }

    public static void LoadOnlineProfile(Action afterLoading, MonoBehaviour coroutineStarter = null) {
        Action<IEnumerable<LocalServerProfile>> Callback = sps => {
            // Keeps profiles whose Facebook identity (slot 1) equals the player's Facebook id; only
            // the first match is stored.
            sps = from lsp in sps where lsp.identities[1] == GameServer.facebookId select lsp;
            var lsps = new List<LocalServerProfile>();
            foreach (var value in sps) {
                if (value != null) {
                    lsps.Add(value);
                }
            }
            if (lsps.Count() > 0) {
                _profileToImport = lsps.First();
            } else {
                Debug.Log("Online profile not found");
            }
            if (afterLoading != null) {
                afterLoading();
            }
        };

        // Without a MonoBehaviour to run the wait on, the server call is made directly.
        if (coroutineStarter != null) {
            MonoBehaviourUtils.StartWaitForActionCallback<IEnumerable<LocalServerProfile>>(coroutineStarter, GameServer.GetProfileForSync, 30f, new List<LocalServerProfile>(), Callback);
        }
        else {
            GameServer.GetProfileForSync(Callback);
        }
    }

    public static void Restart() {
        // Saves before clearing the scene stack so ContinueSaved loads the imported state.
        Profile.instance.Save();
        
        Scenes.instance.ClearStack();
		
		Profile.instance.ContinueSaved();
    }
    
    public static void ImportAndRestart(LocalServerProfile profile) {
        Import(profile);
        Restart();
    }
    
    /// <summary>
    /// Recursively marks earlier quests as completed; a predecessor outside the group ends the walk
    /// along that branch.
    /// </summary>
    private static void SetPreviousCompleted(QuestGroupInfo group, QuestInfo quest) {
		foreach (var q in quest.prev) {
			if (group.quests.Contains(q)) {
				q.state = QuestState.Completed;
				SetPreviousCompleted(group, q);
			}			
		}
	}
    
    private static void ImportQuests(LocalServerProfile profile) {
		var lPositiveQuests = LocalServerProfile.QuestLineFromString(profile.quests);
		
		// Any imported quest line counts the tutorial as done: the start quest, the first tutorial
		// quest and every game task are marked complete.
		if (lPositiveQuests.Count > 0) {
			
			Assets.GetItem<QuestInfo>("_Start").state = QuestState.Completed;
			Assets.GetItem<QuestInfo>("Quest_MQ_Tutorial_1").state = QuestState.Completed;
			
			foreach (var t in Assets.GetItems<AGameTasks>()) {
				t.isCompleted = true;
			}
			foreach(var lKeyValue in lPositiveQuests) {
				var group = Assets.GetItem<QuestGroupInfo>(lKeyValue.Key);
				
				var quest = Assets.GetItem<QuestInfo>(lKeyValue.Value);
				quest.state = QuestState.Completed;
				// Only the last completed quest per group was stored, so its predecessors are
				// completed here.
				SetPreviousCompleted(group, quest);
			}

		}
	}
	
	private static void ImportShips(LocalServerProfile profile) {
	    Profile.instance.money = profile.money;
        Profile.instance.specRes = profile.specialResource;
        Profile.instance.experiense = profile.experience; 
		// The ship list is replaced, not merged, and each new ship gets its skill level on its
		// ShipSkills component.
		Profile.instance.SetShips(new List<ShipInfo>());
		foreach (var ship in profile.ships) {
		    var newShip = Profile.instance.AddShip(ship.shipInfo);
		    newShip.GetComponent<ShipSkills>().shipLevel = ship.skillsLevel;
		}
	}
	
	private static void ImportProfile(LocalServerProfile serverProfile){
		var profile = Profile.instance;
		
		if (serverProfile.serverAbilities != null){
			foreach(var ssa in serverProfile.serverAbilities)
				ssa.ability.isUnlock = ssa.isUnlock;
		}

		// The position goes to the first MapInfo asset.
		var map = Assets.GetItems<MapInfo>().First();

		map.SetPlayerCoord(serverProfile.positionColumn, serverProfile.positionRow, serverProfile.positionAngle);
		
		profile.money = serverProfile.money;
		profile.experiense = serverProfile.experience;
		profile.specRes = serverProfile.specialResource;
		profile.battleRes = serverProfile.battleRes;
		profile.travelRes = serverProfile.travelRes;
		
		// Cargo is replaced only when the server sent some; otherwise the current cargo stays.
		if (serverProfile.serverCargo != null) {
			var profileCargo = Profile.instance.GetComponent<ProfileCargo>();
			profileCargo.RemoveAll();
			
			foreach (var c in serverProfile.serverCargo) {
				profileCargo.Add(c.goodInfo, c.count);
			}
		}
		
		var skills = profile.GetComponent<ProfileSkills>();
		
		skills.SetLevels(serverProfile.serverSkills.ToDictionary(s => s.skill, s => s.level));
	}
	
	/// <summary>
	/// Completes this quest and all its predecessors, then activates the next quests that are still
	/// undone and playable.
	/// </summary>
	public static void SetCompleted(QuestInfo quest) {
		SetCompleted(new QuestInfo[] {quest});
		
		foreach (var q in quest.next.Where(q => q.state == QuestState.Undone && q.canPlay))
			q.Activate();
	}
	
	/// <summary>
	/// Recurses through prev with no group limit, unlike SetPreviousCompleted.
	/// </summary>
	public static void SetCompleted(IEnumerable<QuestInfo> quests) {
		foreach (var q in quests) {
			q.state = QuestState.Completed;
			SetCompleted(q.prev);
		}
	}
}
