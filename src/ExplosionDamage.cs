using UnityEngine;
using System;
using System.Collections.Generic;

public class ExplosionDamage : MonoBehaviour {

    public LayerMask layerMask;
    public float explosionRadius = 5f;
    public float explosionTimeout = 2f;

    public void Init(GameObject shooter, float power)
    {
        Vector3 myPos = transform.position;
        Collider[] cols = Physics.OverlapSphere(myPos, explosionRadius, layerMask);
        List<JCharacterHealth> hitCharacters = new List<JCharacterHealth>();
        for(int i = 0; i < cols.Length; i++)
        {
            // A character with several colliders in range is hit once, at the first of them found.
            if(cols[i].GetComponentInParent<JCharacterHealth>() && !hitCharacters.Contains(cols[i].GetComponentInParent<JCharacterHealth>()))
            {
                hitCharacters.Add(cols[i].GetComponentInParent<JCharacterHealth>());
                GameObject root = cols[i].GetComponentInParent<JCharacterHealth>().gameObject;
                // Only players on opposite layers (10 and 11, or the team layers 8 and 9) are hurt,
                // so neither the shooter nor teammates take damage.
                if(shooter.layer == 10 && root.layer == 11 || shooter.layer == 11 && root.layer == 10 || shooter.layer == 8 && root.layer == 9)
                {
                    Vector3 colPos = cols[i].transform.position;
                    float distance = Vector3.Distance(myPos, colPos);
                    // Damage falls linearly with distance: at radius 5, power 100 and 2 m away,
                    // the rate is 0.6 and damage is 60; at the rim it is zero.
                    float distanceRate = 1 - Mathf.Clamp01(distance / explosionRadius);
                    float applyPower = Mathf.Lerp(0, power, distanceRate);

                    Vector3 direction = Vector3.Normalize(colPos - myPos);
                    cols[i].GetComponentInParent<JCharacterHealth>().ApplyExplosionDmg(shooter, applyPower, direction);
                }
            }
        }
        Destroy(gameObject, explosionTimeout);
    }
}
