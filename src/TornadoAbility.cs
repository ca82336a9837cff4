/*
 * Stuns the nearest enemy ship for _time seconds and spawns a tornado that follows it for the same
 * time. CheckAbility allows firing only when such an enemy exists and has a SailShip. ProcessFire
 * relies on that when it looks the same enemy up again.
 */
using System.Collections;
using UnityEngine;

public class TornadoAbility : Ability
{
    [SerializeField] private TornadoScript tornadoPrefab;
    [SerializeField] private float _time;
    [SerializeField] private float _height;

    protected float time
    {
        get { return _time; }
    }

    protected override bool CheckAbility()
    {
        if (currentShip == null)
        {
            return false;
        }
        Target target = GetEnemy(currentShip.GetComponent<Target>());
        return target != null && target.GetComponent<SailShip>() != null;
    }

    public override void ProcessFire()
    {
        var shipTarget = currentShip.GetComponent<Target>();
        var enemyTarget = GetEnemy(shipTarget);
        SailShip enemyShip = enemyTarget.GetComponent<SailShip>();
        StartCoroutine(C_LaunchTornado(enemyShip.transform));
        enemyShip.SetStunned(true, _time);
        SetStunEffect(enemyShip, _time);
    }

    protected virtual void SetStunEffect(SailShip ship, float time)
    {
        SailWorld.instance.StartStunEffect(ship, time);
    }

    protected Target GetEnemy(Target me)
    {
        // Passing int.MaxValue as the range returns the nearest enemy at any distance.
        return me.GetNearestEnemy(int.MaxValue);
    }

    protected IEnumerator C_LaunchTornado(Transform target)
    {
        TornadoScript tornado = Instantiate(tornadoPrefab, target.position, Quaternion.identity) as TornadoScript;
        ShrinkAndDestroy shrink = tornado.GetComponent<ShrinkAndDestroy>();
        tornado.target = target;
        tornado.Run();
        shrink.RunForward(false);
        // The tornado grows in, stays for _time seconds so it lasts as long as the stun, then
        // shrinks back.
        yield return new WaitForSeconds(_time);
        shrink.RunBackward(true);
    }
}
