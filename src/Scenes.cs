/*
 * Loads scenes one at a time through Application.LoadLevel and keeps the scene stack: the stack
 * scenes (SceneInfo.stack) on the way to the current place, each with the argument it was loaded
 * with. Loading a stack scene already in the stack goes back to it; other scenes (battles) leave
 * the stack as it is, so a saved stack always leads back to a map or a port. The stack is saved in
 * the profile ("sceneStack": one "scene" child per entry, with "scene" and "args" assets). state
 * is Loading from a load request until the last requested scene has started, then SceneReady is
 * sent. The loaded scene's objects read the argument through args.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scenes : MonoBehaviour
{
	private static Scenes _instance;

	class StackItem
	{
		public SceneInfo scene;
		public object args;
	}

	private readonly List<StackItem> _stack = new List<StackItem>();
	private SceneState _state = SceneState.Ready;
	private SceneInfo _currentScene;
	private object _args;
	/// <summary>
	/// Loads requested and not finished yet.
	/// </summary>
	private int _pendingLoads;
	private bool _levelLoading;

	public static Scenes instance
	{
		get
		{
			return _instance;
		}
	}

	public Scenes.SceneState state
	{
		get
		{
			return _state;
		}
	}

	public bool sceneLoading
	{
		get
		{
			return _state == SceneState.Loading;
		}
	}

	public SceneInfo currentScene
	{
		get
		{
			return _currentScene;
		}
	}

	/// <summary>
	/// The argument the current scene was loaded with (the port, the battle quest, the mini-game
	/// quest), null for none.
	/// </summary>
	public object args
	{
		get
		{
			return _args;
		}
	}

	void Awake()
	{
		this.CheckGlobalInstance(ref _instance);
	}

	public void SaveStack(Node node)
	{
		node.RemoveAll();
		foreach(StackItem item in _stack)
		{
			Node itemNode = node.Add("scene");
			itemNode["scene"].SetAsset(item.scene);
			itemNode["args"].SetAsset(item.args as Asset);
		}
	}

	/// <summary>
	/// Writes the scene stack to the saved profile at once (on quit or pause).
	/// </summary>
	public void SaveCurrentSceneState()
	{
		Node node = RegistryGame.LoadProfileData();
		SaveStack(node["profile"]["sceneStack"]);
		RegistryGame.SaveProfileData();
	}

	public void ClearStack()
	{
		_stack.Clear();
	}

	/// <summary>
	/// Loads the top of a stack saved by SaveStack, with the entries below it as the new stack.
	/// Null when the saved stack is empty.
	/// </summary>
	public Coroutine LoadStack(Node node)
	{
		List<StackItem> items = new List<StackItem>();
		foreach(Node itemNode in node.children)
		{
			SceneInfo scene = itemNode["scene"].GetAsset<SceneInfo>();
			if(scene == null) continue;

			items.Add(new StackItem { scene = scene, args = itemNode["args"].GetAsset<Asset>() });
		}
		if(items.Count == 0) return null;

		StackItem top = items[items.Count - 1];
		_stack.Clear();
		_stack.AddRange(items.GetRange(0, items.Count - 1));
		return LoadSceneWithArgs(top.scene, top.args);
	}

	public Coroutine LoadScene(SceneInfo scene)
	{
		return LoadSceneWithArgs(scene, null);
	}

	public Coroutine LoadSceneWithArgs(SceneInfo scene, object args)
	{
		if(scene.stack)
		{
			int index = _stack.FindIndex(i => i.scene == scene);
			if(index >= 0)
			{
				_stack.RemoveRange(index, _stack.Count - index);
			}
			_stack.Add(new StackItem { scene = scene, args = args });
		}

		_pendingLoads++;
		_state = SceneState.Loading;
		return StartCoroutine(CoLoad(scene, args));
	}

	IEnumerator CoLoad(SceneInfo scene, object args)
	{
		// One level at a time, in the order asked.
		while(_levelLoading)
		{
			yield return null;
		}
		_levelLoading = true;

		Debug.Log("Load scene " + scene.sceneName);
		_currentScene = scene;
		_args = args;
		Application.LoadLevel(scene.sceneName);

		// The level comes in at the end of the frame; one frame later its objects have started.
		yield return null;
		while(Application.isLoadingLevel)
		{
			yield return null;
		}

		_levelLoading = false;
		if(--_pendingLoads == 0)
		{
			_state = SceneState.Ready;
			Debug.Log("Scene ready " + scene.sceneName);
			Messenger.Invoke(EventType.SceneReady);
		}
	}

	public enum SceneState
	{
		Ready = 0,
		Loading = 1,
	}

	public enum EventType
	{
		SceneReady = 0,
	}
}
