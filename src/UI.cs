/*
 * The frame stack. Every UIFrameInfo names a prefab (its "prefab" resource) and a layer; each
 * layer keeps its own stack of shown frames. Show clones the prefab under the frames root, sends it
 * OnParams(args) and OnShow and pushes it, hiding the frames of that layer that it covers. A frame
 * shown through the bool overload with false is an overlay: the frames below stay visible. Hidden
 * frames that stay in the stack are only deactivated; ShowPrev and closing a frame (UIFrame.Hide)
 * bring the frame below back with OnShow. The Coroutine that Show returns ends when that showing of
 * the frame ends: the frame is closed, covered by another frame, or destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI : MonoBehaviour
{
	private static UI _instance;

	/// <summary>
	/// Layer used by frames whose UIFrameInfo has no layer, and by currentFrameInfo, ShowPrev(options)
	/// and SendMessageToCurrentFrame.
	/// </summary>
	[SerializeField]
	private UILayerInfo _defaultLayer;

	/// <summary>
	/// Parent of the frame clones; this object when not set.
	/// </summary>
	[SerializeField]
	private Transform _framesRoot;

	/// <summary>
	/// One shown frame in a layer's stack.
	/// </summary>
	class FrameEntry
	{
		public UIFrameInfo info;
		public object[] args;
		public UIFrame frame;
		/// <summary>
		/// False for overlays: the frames below stay visible.
		/// </summary>
		public bool hidePrev;
		public bool visible;
		/// <summary>
		/// Grows each time the frame becomes visible, so a wait knows its own showing.
		/// </summary>
		public int showId;
	}

	class LayerStack
	{
		public UILayerInfo layer;
		public readonly List<FrameEntry> entries = new List<FrameEntry>();

		public FrameEntry top
		{
			get { return entries.Count > 0 ? entries[entries.Count - 1] : null; }
		}
	}

	readonly List<LayerStack> _layers = new List<LayerStack>();

	public static UI instance
	{
		get
		{
			return _instance;
		}
	}

	public UIFrameInfo currentFrameInfo
	{
		get
		{
			FrameEntry top = GetStack(_defaultLayer).top;
			return top != null ? top.info : null;
		}
	}

	void Awake()
	{
		this.CheckGlobalInstance(ref _instance);
	}

	public Coroutine Show(UIFrameInfo frameInfo, ShowOptions options = ShowOptions.None, params object[] args)
	{
		return Show(frameInfo, null, options, true, args);
	}

	/// <summary>
	/// hidePrev false shows the frame over the current one without hiding it (a pop-up such as a
	/// question); true is a plain Show.
	/// </summary>
	public Coroutine Show(UIFrameInfo frameInfo, bool hidePrev, params object[] args)
	{
		return Show(frameInfo, null, ShowOptions.None, hidePrev, args);
	}

	public Coroutine Show(UIFrameInfo frameInfo, UILayerInfo layerInfo, ShowOptions options, params object[] args)
	{
		return Show(frameInfo, layerInfo, options, true, args);
	}

	Coroutine Show(UIFrameInfo frameInfo, UILayerInfo layerInfo, ShowOptions options, bool hidePrev, object[] args)
	{
		if(args == null) args = new object[0];
		LayerStack stack = GetStack(layerInfo != null ? layerInfo : LayerOf(frameInfo));
		FrameEntry top = stack.top;

		// The frame already on top gets the new parameters instead of a second copy, unless forced.
		if(top != null && top.info == frameInfo && top.frame != null && (options & ShowOptions.Force) == 0)
		{
			Debug.Log("Refresh frame " + frameInfo.name);
			top.args = args;
			GameObject go = top.frame.gameObject;
			go.SendMessage("OnParams", args, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnShow", SendMessageOptions.DontRequireReceiver);
			Messenger.Invoke(EventType.PostShow);
			return StartCoroutine(CoWaitShowing(top, top.showId));
		}

		bool hideImmediate = (options & ShowOptions.HideImmediate) != 0;
		if(top != null && top.info == frameInfo)
		{
			// Forced: a fresh copy takes the place of the shown one.
			stack.entries.Remove(top);
			CloseEntries(new List<FrameEntry> { top }, hideImmediate);
		}

		Debug.Log("Show frame " + frameInfo.name + " (" + args.PrintAll() + ")");
		FrameEntry entry = new FrameEntry { info = frameInfo, args = args, hidePrev = hidePrev };
		stack.entries.Add(entry);
		UpdateVisibility(stack, hideImmediate);
		Messenger.Invoke(EventType.PostShow);

		return StartCoroutine(CoWaitShowing(entry, entry.showId));
	}

	/// <summary>
	/// Closes the frames above the top-most showing of frameInfo and shows it again.
	/// </summary>
	public Coroutine ShowPrev(UIFrameInfo frameInfo)
	{
		foreach(LayerStack stack in _layers)
		{
			int index = stack.entries.FindLastIndex(e => e.info == frameInfo);
			if(index < 0) continue;

			List<FrameEntry> closed = stack.entries.GetRange(index + 1, stack.entries.Count - index - 1);
			stack.entries.RemoveRange(index + 1, closed.Count);
			CloseEntries(closed, false);
			UpdateVisibility(stack, false);
			Messenger.Invoke(EventType.PostShow);

			FrameEntry entry = stack.entries[index];
			return StartCoroutine(CoWaitShowing(entry, entry.showId));
		}

		Debug.LogWarning("No frame in stack " + frameInfo);
		return null;
	}

	/// <summary>
	/// Closes the current frame of the default layer and shows the one below it. When it is the
	/// last frame of the layer, it is closed only with Force.
	/// </summary>
	public Coroutine ShowPrev(ShowOptions options)
	{
		LayerStack stack = GetStack(_defaultLayer);
		if(stack.entries.Count == 0 || (stack.entries.Count == 1 && (options & ShowOptions.Force) == 0))
		{
			Debug.LogWarning("No previous frame");
			return null;
		}

		Close(stack, stack.top, (options & ShowOptions.HideImmediate) != 0);

		FrameEntry entry = stack.top;
		return entry != null ? StartCoroutine(CoWaitShowing(entry, entry.showId)) : null;
	}

	public UIFrame GetCurrentFrame(UILayerInfo layerInfo)
	{
		FrameEntry top = GetStack(layerInfo != null ? layerInfo : _defaultLayer).top;
		return top != null ? top.frame : null;
	}

	/// <summary>
	/// True when frameInfo is the current frame of its layer.
	/// </summary>
	public bool IsShowed(UIFrameInfo frameInfo)
	{
		FrameEntry top = GetStack(LayerOf(frameInfo)).top;
		return top != null && top.info == frameInfo;
	}

	public bool ContainInStack(UIFrameInfo frameInfo)
	{
		foreach(LayerStack stack in _layers)
		{
			if(stack.entries.Exists(e => e.info == frameInfo)) return true;
		}
		return false;
	}

	public void SendMessageToCurrentFrame(string methodName)
	{
		UIFrame frame = GetCurrentFrame(_defaultLayer);
		if(frame != null)
		{
			frame.gameObject.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Closes the given frame (UIFrame.Hide): it leaves its stack and the frame below shows again.
	/// </summary>
	public void Hide(UIFrame frame, bool immediate)
	{
		foreach(LayerStack stack in _layers)
		{
			FrameEntry entry = stack.entries.Find(e => e.frame == frame);
			if(entry != null)
			{
				Close(stack, entry, immediate);
				return;
			}
		}

		Debug.LogWarning("Frame is not in stack " + frame.name);
	}

	void Close(LayerStack stack, FrameEntry entry, bool immediate)
	{
		Debug.Log("Hide frame " + entry.info.name);
		stack.entries.Remove(entry);
		CloseEntries(new List<FrameEntry> { entry }, immediate);
		UpdateVisibility(stack, immediate);
		Messenger.Invoke(EventType.PostShow);
	}

	void CloseEntries(List<FrameEntry> entries, bool immediate)
	{
		foreach(FrameEntry entry in entries)
		{
			if(entry.frame == null) continue;

			if(entry.visible)
			{
				entry.visible = false;
				HideFrame(entry, immediate, true);
			}
			else
			{
				Destroy(entry.frame.gameObject);
			}
			entry.frame = null;
		}
	}

	/// <summary>
	/// Shows the top frame of the layer and, under overlays, the frames below it; hides the rest.
	/// The shown frames get their messages after the stack is settled, since a frame may change
	/// the stack from OnShow (UIMapGameResourceEnded goes back at once when it is not needed).
	/// </summary>
	void UpdateVisibility(LayerStack stack, bool hideImmediate)
	{
		List<FrameEntry> shown = new List<FrameEntry>();
		bool covered = false;
		for(int i = stack.entries.Count - 1; i >= 0; --i)
		{
			FrameEntry entry = stack.entries[i];
			if(covered)
			{
				if(entry.visible)
				{
					entry.visible = false;
					HideFrame(entry, hideImmediate, false);
				}
				continue;
			}

			if(!entry.visible) shown.Insert(0, entry);
			covered = entry.hidePrev;
		}

		foreach(FrameEntry entry in shown)
		{
			bool created = entry.frame == null;
			if(created)
			{
				GameObject go = ObjectUtils.Clone(AssetUtils.LoadPrefab(entry.info));
				TransformUtils.ResetPRS(go.transform, _framesRoot != null ? _framesRoot : transform);
				entry.frame = go.GetComponent<UIFrame>();
				if(entry.frame == null) entry.frame = go.AddComponent<UIFrame>();
			}
			entry.visible = true;
			entry.showId++;
			GameObjectUtils.ChangeActive(entry.frame.gameObject, true);
			// Only a new clone gets the parameters; one shown again keeps its state.
			if(!created) continue;
			entry.frame.gameObject.SendMessage("OnParams", entry.args, SendMessageOptions.DontRequireReceiver);
		}

		foreach(FrameEntry entry in shown)
		{
			if(entry.visible && entry.frame != null)
			{
				entry.frame.gameObject.SendMessage("OnShow", SendMessageOptions.DontRequireReceiver);
				// OnShow may have closed the frame already.
				if(entry.frame != null) entry.frame.BeforeShow();
			}
		}
	}

	void HideFrame(FrameEntry entry, bool immediate, bool destroy)
	{
		UIFrame frame = entry.frame;
		frame.gameObject.SendMessage("OnHide", SendMessageOptions.DontRequireReceiver);
		if(immediate)
		{
			EndHide(entry, frame, destroy);
		}
		else
		{
			StartCoroutine(CoHideFrame(entry, frame, destroy));
		}
	}

	IEnumerator CoHideFrame(FrameEntry entry, UIFrame frame, bool destroy)
	{
		yield return frame.BeforeHide();
		EndHide(entry, frame, destroy);
	}

	void EndHide(FrameEntry entry, UIFrame frame, bool destroy)
	{
		if(frame == null) return;

		if(destroy)
		{
			Destroy(frame.gameObject);
		}
		else if(!entry.visible && entry.frame == frame)
		{
			// Not shown again while its hide animation played.
			GameObjectUtils.ChangeActive(frame.gameObject, false);
		}
	}

	/// <summary>
	/// Waits as long as this showing of the frame lasts.
	/// </summary>
	IEnumerator CoWaitShowing(FrameEntry entry, int showId)
	{
		while(entry.visible && entry.showId == showId && entry.frame != null)
		{
			yield return null;
		}
	}

	UILayerInfo LayerOf(UIFrameInfo frameInfo)
	{
		UILayerInfo layer = frameInfo.layer;
		return layer != null ? layer : _defaultLayer;
	}

	LayerStack GetStack(UILayerInfo layer)
	{
		if(layer == null) layer = _defaultLayer;

		LayerStack stack = _layers.Find(l => l.layer == layer);
		if(stack == null)
		{
			stack = new LayerStack { layer = layer };
			_layers.Add(stack);
		}
		return stack;
	}

	public enum EventType
	{
		PostShow = 0,
	}
}
