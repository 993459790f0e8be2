/*
 * Delegate types the scripts share: explosion hits as colliders, ally and enemy progress
 * percentages, aim directions and shot impulses.
 */
using UnityEngine;

public delegate void ExplosionHandler(Collider[] affected);

public delegate void ProgressHandler(float alliesPercent, float enemiesPercent);

public delegate void AimHandler(Vector3 direction);

public delegate void ShotHandler(float impulse);

public delegate void CannonShot();

public delegate void HeliExplosionHandler(Collider[] affected);
