/*
 * Defines a cannon ball that adds nothing to Projectile.
 */
using UnityEngine;

public class CannonBall : Projectile
{
}
