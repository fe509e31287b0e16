/*
 * Moves a pooled projectile in fixed steps after Init, casting a ray along each step. On the first
 * hit it spawns a splash or spark effect from the pool, sends ApplyDmg to the hit object, pushes
 * its rigidbody and stops. Whether it hits or its life runs out, it goes back to the pool. Init
 * rebuilds the layer mask from the Awake snapshot each time.
 */
using UnityEngine;
using System.Collections;
using J;
using ExitGames.Client.Photon;

public class Bullet : MonoBehaviour {

	public LayerMask layerMask;
	public int speed = 500;
	public float life = 3.0f;
	public float power = 20.0f;
	public int impactForce = 10;
	Vector3 velocity;
	Vector3 newPos;
	Vector3 oldPos;
	PhotonView pViewShooter;
	public GameObject p_spark;
	public GameObject p_waterSplash;

	GameObject ins_ptc_spark;
	GameObject ins_ptc_waterSplash;
	float additionalSpeed;

	LayerMask initLayerMask;
	void Awake()
	{
		initLayerMask = layerMask;
	}

	public void Init(PhotonView pViewShooter, float power)
	{
		// A shot without a shooter keeps neither the shooter nor the target layers of a pooled
		// copy's last use.
		this.pViewShooter = pViewShooter;
		layerMask = initLayerMask;
		this.power = power;

		additionalSpeed = 0;

		if(pViewShooter != null)
		{
			if(pViewShooter.gameObject.layer == 8)
			{
				// A shooter on layer 8 adds layers 9 and 21 to what the ray can hit; any other
				// layer adds 8 and 20.
				layerMask = (int)initLayerMask | 1 << 9 | 1 << 21;
			}
			else
			{
				layerMask = (int)initLayerMask | 1 << 8 | 1 << 20;
			}
		}

		StartCoroutine ("IEnum_update");
	}

	public void Init(PhotonView pViewShooter, float power, float additionalSpeed)
	{
		this.pViewShooter = pViewShooter;
		layerMask = initLayerMask;
		this.power = power;
		this.additionalSpeed = additionalSpeed;

		if(pViewShooter != null)
		{
			if(pViewShooter.gameObject.layer == 8)
			{
				layerMask = (int)initLayerMask | 1 << 9 | 1 << 21;
			}
			else
			{
				layerMask = (int)initLayerMask | 1 << 8 | 1 << 20;
			}
		}

		StartCoroutine ("IEnum_update");
	}
	
	IEnumerator IEnum_update()
	{
		newPos = transform.position;
		oldPos = newPos;
		// The bonus is added before scaling, so speed 500 with a 100 bonus flies at 600 units per
		// second.
		velocity = (additionalSpeed + speed) * transform.forward;

		float t = 0;

		while(true)
		{
			t += Time.fixedDeltaTime;
			// Life is counted in fixed steps: with 3 s and a 0.02 s step, that is about 150 steps.
			if(t > life)
			{
				break;
			}

			newPos += velocity * Time.fixedDeltaTime;

			float distance;
			Vector3 direction = (newPos - oldPos);
			distance = direction.magnitude;

			RaycastHit hit;

			// oldPos is taken before each move, so after the first step every ray spans the last
			// two steps: 20 units at speed 500 and a 0.02 s step. A zero step skips the cast.
			if (distance > 0 && Physics.Raycast(oldPos, direction, out hit, distance, layerMask))
			{
				if(hit.transform.CompareTag("Water"))
				{
					PoolManager.ins.GetObjectFromPool(p_waterSplash, hit.point, Quaternion.Euler(-90, 0, 0));
				}
				else
				{
					PoolManager.ins.GetObjectFromPool(p_spark, hit.point, Quaternion.LookRotation(hit.normal));						
				}

				if(pViewShooter != null)
				{
					// Only the shooter's own client sends damage, so each networked hit is applied
					// once and not once per client; offline (single play) this client is the only one.
					if(!PhotonNetwork.connected || pViewShooter.owner == PhotonNetwork.player)
					{
						hit.transform.SendMessage("ApplyDmg", new DamageInfo(pViewShooter.owner, power, transform.forward), SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					hit.transform.SendMessage("ApplyDmg", new DamageInfo(transform.forward, power), SendMessageOptions.DontRequireReceiver);
				}

				if(hit.rigidbody)
				{
					hit.rigidbody.AddForce(transform.forward * impactForce, ForceMode.Impulse);
				}
				break;
			}
			
			oldPos = transform.position;
			transform.position = newPos;
			yield return new WaitForFixedUpdate();
		}
		
		PoolManager.ins.ReturnObjToPool(gameObject);
	}
}
