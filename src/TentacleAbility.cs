/*
 * Spawns a tentacles object at the firing ship and, every frame while that object exists and is
 * stunnable, damages and stuns each enemy ship within _abilityRadius. ProcessFire must call
 * LaunchTentacles before starting C_HalkSmashRepeatedly, because the loop reads the _tentacles
 * field that LaunchTentacles sets. _stunnedTargets is shared across frames, so each ship is hit at
 * most once per use, and the list is cleared when the loop ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TentacleAbility : Ability
{
    [SerializeField] private TentaclesController _tentaclesPrefab;
    [SerializeField] private float _abilityRadius;
    [SerializeField] private float _stunDuration;
    [SerializeField] private float _damage;
    private readonly List<Target> _stunnedTargets = new List<Target>();

    private TentaclesController _tentacles;

    protected override bool CheckAbility()
    {
        return currentShip != null;
    }

    public override void ProcessFire()
    {
        LaunchTentacles(currentShip.transform.position);
        StartCoroutine(C_HalkSmashRepeatedly(currentShip.GetComponent<Target>()));
    }

    protected IEnumerator C_HalkSmashRepeatedly(Target currentShipTarget)
    {
        // Unity's overloaded bool check also ends the loop once the tentacles object has been
        // destroyed.
        while (_tentacles && _tentacles.gameObject && _tentacles.isStunnable)
        {
            Smash(GetEnemies(currentShipTarget).ToArray(), currentShipTarget);
            yield return null;
        }

        _stunnedTargets.Clear();
    }

    protected virtual IEnumerable<Target> GetEnemies(Target target)
    {
        return target.GetEnemiesUnsorted(_abilityRadius);
    }

    private void Smash(IEnumerable<Target> targets, Target sender)
    {
        foreach (var target in targets)
        {
            if (!_stunnedTargets.Contains(target))
            {
                Damage dmg = new Damage();
                dmg.power = _damage;
                dmg.sender = sender;
                dmg.point = target.transform.position;
                target.SendMessageUpwards("OnDamage", dmg, SendMessageOptions.DontRequireReceiver);

                var ship = target.GetComponent<SailShip>();
                ship.SetStunned(true, _stunDuration);
                SetStunEffect(ship, _stunDuration);
                _stunnedTargets.Add(target);
            }
        }
    }

    protected virtual void SetStunEffect(SailShip ship, float time)
    {
        SailWorld.instance.StartStunEffect(ship, time);
    }

    protected void LaunchTentacles(Vector3 pos)
    {
        // The y value is zeroed to put the tentacles at sea level. The yaw is a whole degree from
        // 0 to 359, since the int overload of Random.Range excludes its upper bound.
        pos = new Vector3(pos.x, 0, pos.z);
        var rot = Quaternion.identity;
        var angles = new Vector3(0f, Random.Range(0, 360), 0f);
        rot.eulerAngles = angles;
        _tentacles = Instantiate(_tentaclesPrefab, pos, rot) as TentaclesController;
        Scene.AttachToScene(_tentacles.transform);
        _tentacles.Run();
    }
}
