/*
 * The game's scenes over Scenes: the map, a port (with the port cell as the scene's argument) and
 * a battle (with the battle quest; the first quest may name its own scene). LoadScenesStack brings
 * back the saved stack on Continue, or the map when none was saved, unless a game scene was asked
 * for since the profile was loaded (an auto-start quest that went into its battle).
 */
using System;
using System.Collections;
using UnityEngine;

public class ScenesGame : MonoBehaviour
{
	private static ScenesGame _instance;

	[SerializeField]
	private SceneInfo _mapScene;

	[SerializeField]
	private SceneInfo _portScene;

	[SerializeField]
	private SceneInfo _battleScene;

	/// <summary>
	/// Set by the game scene loads, cleared when the profile is loaded.
	/// </summary>
	private bool _sceneChanged;

	public static ScenesGame instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		this.CheckGlobalInstance(ref _instance);
	}

	void OnEnable()
	{
		Messenger.AddListener(Profile.EventType.ProfileLoaded, OnProfileLoaded);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(Profile.EventType.ProfileLoaded, OnProfileLoaded);
	}

	void OnProfileLoaded()
	{
		_sceneChanged = false;
	}

	public Coroutine LoadScenesStack(Node stackNode)
	{
		return StartCoroutine(CoLoadScenesStack(stackNode));
	}

	IEnumerator CoLoadScenesStack(Node stackNode)
	{
		Scenes scenes = Scenes.instance;
		while(scenes.sceneLoading)
		{
			yield return null;
		}

		if(_sceneChanged)
		{
			Debug.Log("Scene changed after profile load, saved scene stack is not loaded");
			yield break;
		}

		_sceneChanged = true;
		Coroutine load = scenes.LoadStack(stackNode);
		if(load == null)
		{
			load = LoadMap();
		}
		yield return load;
	}

	public Coroutine LoadMap()
	{
		_sceneChanged = true;
		return Scenes.instance.LoadScene(_mapScene);
	}

	/// <summary>
	/// after runs once the port scene is ready.
	/// </summary>
	public Coroutine LoadPort(PortCellInfo port, IEnumerator after)
	{
		_sceneChanged = true;
		return StartCoroutine(CoLoadPort(port, after));
	}

	IEnumerator CoLoadPort(PortCellInfo port, IEnumerator after)
	{
		yield return Scenes.instance.LoadSceneWithArgs(_portScene, port);
		if(after != null)
		{
			yield return StartCoroutine(after);
		}
	}

	public Coroutine LoadBattle(BattleInfo battle)
	{
		_sceneChanged = true;
		QuestFirstInfo firstQuest = battle as QuestFirstInfo;
		SceneInfo scene = firstQuest != null && firstQuest.scene != null ? firstQuest.scene : _battleScene;
		return Scenes.instance.LoadSceneWithArgs(scene, battle);
	}
}
