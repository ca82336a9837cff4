using System.Collections.Generic;
using UnityEngine;

public static class TransformUtils
{
	public static IEnumerable<Transform> GetChildren(Transform transform)
	{
		var children = new List<Transform>();
		foreach (Transform child in transform)
		{
			children.Add(child);
		}
		return children;
	}

	/// <summary>
	/// The children ordered by name, as the hierarchy lists them; with recursive, their children
	/// follow each child, and with includeSelf the transform itself comes first.
	/// </summary>
	public static List<Transform> GetSortedChildren(Transform transform, bool recursive, bool includeSelf)
	{
		var result = new List<Transform>();
		if (includeSelf)
		{
			result.Add(transform);
		}
		foreach (Transform child in GetChildren(transform).SortToList(c => c.name))
		{
			if (recursive)
			{
				result.AddRange(GetSortedChildren(child, true, true));
			}
			else
			{
				result.Add(child);
			}
		}
		return result;
	}

	/// <summary>
	/// Destroys the old child, if any, and puts a new empty child of that name in its place.
	/// </summary>
	public static void RecreateChild(this Transform parent, ref Transform child, string name)
	{
		if (child != null)
		{
			Object.Destroy(child.gameObject);
		}
		child = new GameObject(name).transform;
		ResetPRS(child, parent);
	}

	/// <summary>
	/// Puts the transform under parent with zero local position and rotation.
	/// </summary>
	public static void ResetPR(Transform transform, Transform parent)
	{
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
	}

	/// <summary>
	/// As ResetPR, and the local scale back to one.
	/// </summary>
	public static void ResetPRS(this Transform transform, Transform parent)
	{
		ResetPR(transform, parent);
		transform.localScale = Vector3.one;
	}

	public static void ChangeLocalScale(Transform transform, Vector3 scale)
	{
		if (transform.localScale != scale)
		{
			transform.localScale = scale;
		}
	}

	public static void ChangeLocalPosition(Transform transform, Vector3 position)
	{
		if (transform.localPosition != position)
		{
			transform.localPosition = position;
		}
	}

	public static void DestroyChildren(Transform transform)
	{
		foreach (Transform child in GetChildren(transform))
		{
			Object.Destroy(child.gameObject);
		}
	}

	public static void ChangePosition(this Transform transform, Vector3 position)
	{
		if (transform.position != position)
		{
			transform.position = position;
		}
	}

	public static void ChangeAngles(this Transform transform, Vector3 angles)
	{
		if (transform.eulerAngles != angles)
		{
			transform.eulerAngles = angles;
		}
	}

	public static void ChangeLocalAngles(this Transform transform, Vector3 angles)
	{
		if (transform.localEulerAngles != angles)
		{
			transform.localEulerAngles = angles;
		}
	}
}
