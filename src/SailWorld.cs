using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The battle world's effects (one per battle scene): cannon smoke, water sprays, stun effects and
/// floating texts over ships. Each effect is a prefab set in the data; an effect without a prefab
/// is simply not shown. Smoke and sprays come from GameObjectPool and are given back (deactivated)
/// after _effectTime; texts live for _textTime.
/// </summary>
public class SailWorld : MonoBehaviour
{
	private static SailWorld _instance;

	[SerializeField]
	private GameObject _cannonFirePrefab;
	[SerializeField]
	private GameObject _waterSprayPrefab;
	[SerializeField]
	private GameObject _stunEffectPrefab;
	[SerializeField]
	private float _effectTime = 2f;

	/// <summary>
	/// Label cloned under _textRoot (a UI root) for floating texts; a UI3DContainer on it keeps it
	/// over the ship.
	/// </summary>
	[SerializeField]
	private UILabel _textPrefab;
	[SerializeField]
	private Transform _textRoot;
	[SerializeField]
	private float _textTime = 2f;
	[SerializeField]
	private float _textHeight = 5f;

	public static SailWorld instance { get { return _instance; } }

	private void Awake()
	{
		this.CheckInstance(ref _instance);
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Smoke at the barrel's mouth, drifting with the ship's velocity.
	/// </summary>
	public void CannonFire(Transform barrel, Vector3 velocity)
	{
		GameObject smoke = SpawnEffect(_cannonFirePrefab, barrel.position);
		if (smoke == null)
		{
			return;
		}
		smoke.transform.rotation = barrel.rotation;
		Rigidbody body = smoke.GetComponent<Rigidbody>();
		if (body != null)
		{
			body.velocity = velocity;
		}
	}

	public void WaterSpray(Vector3 position)
	{
		SpawnEffect(_waterSprayPrefab, position);
	}

	public void ShowHealth(GameObject target, int amount)
	{
		ShowText(target, string.Format("+{0}", amount));
	}

	public void ShowGood(GameObject target, GoodInfo good, int count)
	{
		ShowText(target, string.Format("+{0} {1}", count, good.GetTitle()));
	}

	/// <summary>
	/// The effect rides on the ship for the stun's time.
	/// </summary>
	public void StartStunEffect(SailShip ship, float time)
	{
		if (_stunEffectPrefab == null)
		{
			return;
		}
		GameObject effect = _stunEffectPrefab.Clone();
		effect.transform.ResetPRS(ship.transform);
		Destroy(effect, time);
	}

	private GameObject SpawnEffect(GameObject prefab, Vector3 position)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject effect = GameObjectPool.GetOrAddFree(prefab);
		effect.transform.position = position;
		StartCoroutine(CoFree(effect, _effectTime));
		return effect;
	}

	private IEnumerator CoFree(GameObject effect, float time)
	{
		yield return new WaitForSeconds(time);
		if (effect != null)
		{
			effect.SetActive(false);
		}
	}

	private void ShowText(GameObject target, string text)
	{
		if (_textPrefab == null)
		{
			return;
		}
		UILabel label = _textPrefab.Clone();
		label.transform.ResetPRS(_textRoot != null ? _textRoot : transform);
		label.text = text;
		UI3DContainer container = label.GetComponent<UI3DContainer>();
		if (container != null)
		{
			container.SetTarget(target.transform.position + Vector3.up * _textHeight);
		}
		Destroy(label.gameObject, _textTime);
	}
}
