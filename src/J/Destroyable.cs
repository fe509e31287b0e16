/*
 * Carries damage as DamageInfo and applies it to a unit's shield, then its hull. On a networked
 * object this runs on every client through a Photon RPC; with no PhotonView it runs directly. On a
 * networked object only the owning client judges death and broadcasts the destroy RPC, which
 * spawns an explosion, credits the attacking client and removes the object. Objects without a view
 * die locally once hp reaches zero. isDead makes later damage and destroy calls return early.
 */
using UnityEngine;
using System;
using Cynotia;
using Frag.MatchMaking;
using FullInspector;
using J;

namespace J
{
	/// <summary>
	/// Shooter stays null when damage comes from no player, as with bullets fired without a
	/// shooter.
	/// </summary>
	public class DamageInfo
	{
		public PhotonPlayer Shooter;
		public Vector3 attackDir;
		public float dmg;
		public DamageInfo(Vector3 attackDir, float dmg)
		{
			this.attackDir = attackDir;
			this.dmg = dmg;
		}
		public DamageInfo(PhotonPlayer Shooter, float dmg, Vector3 attackDir)
		{
			this.Shooter = Shooter;
			this.attackDir = attackDir;
			this.dmg = dmg;
		}
	}

	[RequireComponent(typeof(Unit))]
	[RequireComponent(typeof(Detectable))]
	public class Destroyable : BaseBehavior<FullSerializerSerializer> {

		public bool canEditStat = true;

		[InspectorShowIf("canEditStat")]
		public float hp = 100;

		[InspectorShowIf("canEditStat")]
		public float shieldHp = 100;

		public AudioClip sound_onShieldHitted;
		public AudioClip sound_onBodyHitted;

		Shield shield;

		public GameObject p_explosionMedium;


		bool isDead;

		Rigidbody rigid;
		PhotonView pView;
		MultiGameManager mm;
		Cynotia.SingleGameManager sgm;
		GameUiManager um;
		SpaceshipCam cam;
		Detectable detectable;
		float initHp;

		ScoreManager sm;
		Unit unit;
		
		void Start()
		{
			rigid = transform.root.GetComponentInChildren<Rigidbody>();
			unit = GetComponent<Unit>();
			pView = GetComponent<PhotonView>();
			shield = GetComponentInChildren<Shield>();
			detectable = GetComponent<Detectable>();
			mm = FindObjectOfType<MultiGameManager>();
			sgm = FindObjectOfType<Cynotia.SingleGameManager>();
			um = FindObjectOfType<GameUiManager>();
			sm = FindObjectOfType<ScoreManager>();
			cam = FindObjectOfType<SpaceshipCam>();
			initHp = hp;
		}

		public void ApplyDmg(DamageInfo info)
		{
			if(isDead)
			{
				return;
			}
			
			if (pView)
			{
				// Every client, the sender included, runs the same shield and hull arithmetic, so
				// hp stays in step across clients.
				pView.RPC("Rpc_applyDmg", PhotonTargets.All, info.Shooter, info.dmg, info.attackDir);
			}
			else
			{
				OnRpc_applyDmg(info.Shooter, info.dmg, info.attackDir);
			}
		}

		public void OnRpc_applyDmg(PhotonPlayer attacker, float dmg, Vector3 attackDir)
		{
			float appliedDmg = dmg;

			bool onlyShield = true;

			if(shieldHp > 0 && shield)
			{
				// The shield soaks damage first. Dmg 30 on shieldHp 20 leaves 10 for the hull and
				// shieldHp 0. Dmg 10 on 20 leaves shieldHp 10 and a negative remainder, so the
				// hull is untouched.
				appliedDmg = dmg - shieldHp;

				shieldHp -= dmg;
				shieldHp = Mathf.Max(0, shieldHp);

				audio.pitch = UnityEngine.Random.Range(0.8f, 1);
				audio.volume = UnityEngine.Random.Range(0.8f, 1);

				audio.PlayOneShot(sound_onShieldHitted);


				// Each hit stops and restarts the recharge coroutine and cancels the running
				// flash, so the tint alpha fades again from 1 to 0 over 0.5 s.
				shield.StopCoroutine("IEnum_recharge");

				shield.transform.forward = -attackDir;

				Material mat = shield.renderer.material;
				Color color = mat.GetColor("_TintColor");
				LeanTween.cancel(shield.gameObject);

				LeanTween.value(shield.gameObject, (t) => {mat.SetColor("_TintColor", new Color(color.r, color.g, color.b, t));}, 1f, 0f, 0.5f).setEase(LeanTweenType.easeInOutSine);

				shield.StartCoroutine("IEnum_recharge");
			}

			if(appliedDmg > 0)
			{
				onlyShield = false;

				hp -= appliedDmg;

				audio.pitch = UnityEngine.Random.Range(0.8f, 1);
				audio.volume = UnityEngine.Random.Range(0.8f, 1);
				
				audio.PlayOneShot(sound_onBodyHitted);
			}
		
			if (pView)
			{
				// Only the owner shows hit feedback and decides death, so the destroy RPC goes out
				// once.
				if (pView.isMine)
				{
					um.ShowDamageEffect (onlyShield);
					cam.OnDmgApplied (dmg, onlyShield);	

					if(hp <= 0)
					{
						DestroyThis (attacker);
					}
				}
			}
			else if (hp <= 0)
			{			
				OnRpc_destroyThis(attacker);
			}
				
			// Only the hitting client gets the hp bar refresh and the hit marker.
			if (attacker == PhotonNetwork.player)
			{
				detectable.ShowHpSlider(hp / initHp);
				um.ShowHitSuccessEffect();
			}
		}
		
		void DestroyThis(PhotonPlayer attacker)
		{
			pView.RPC("Rpc_destroyThis", PhotonTargets.All, attacker);
		}

		public void OnRpc_destroyThis(PhotonPlayer attacker)
		{
			if(isDead)
			{
				return;
			}

			isDead = true;

			GameObject go = PoolManager.ins.GetObjectFromPool(p_explosionMedium, transform.position, transform.rotation);

			// The explosion inherits the victim's velocity, so it drifts with the wreck.
			if(go.rigidbody)
			{
				go.rigidbody.velocity = rigid.velocity;
			}
			
			// Rewards go only to the killer's own client. Prize gold is always granted, a kill
			// counts only when the victim's view has an owner, and the kill message shows only for
			// victims without a PhotonView.
			if (attacker != null && attacker == PhotonNetwork.player)
			{		
				sm.ChangeGoldEarning(unit.prizeGold);

				if(pView && pView.owner != null)
				{
					sm.AddKills();
				}

				if(pView == null)
				{
					string attackerFormat =  Methods.GetColorName("blue", (int)attacker.customProperties["lv"], attacker.name);
					string victemFormat = Methods.GetColorName("red", unit.lv, unit.unitName);
					JUi.instance.ShowTextList(attackerFormat + " destroyed " + victemFormat + ".");
				}
			}
			
			if (pView)
			{
				if (pView.isMine)
				{	
					JSpaceshipMovement jSpaceshipMovement = GetComponentInParent<JSpaceshipMovement>();
					MultiGameManager multiGameManager = FindObjectOfType<MultiGameManager>();
					
					if(jSpaceshipMovement)
					{
						jSpaceshipMovement.StartCoroutine("IEnum_follow", go.transform);
					}

					if(sgm)
					{
						sgm.ActionOnPlayerDestroyed("Enemy AI");
					}

					if(multiGameManager)
					{
						if(attacker != null)
						{
							multiGameManager.ActionOnPlayerDestroyed(attacker);
							sm.AddDeaths();
						}
						else
						{
							multiGameManager.ActionOnPlayerDestroyed(null);
						}
					}
					PhotonNetwork.Destroy (gameObject);										
				}
			}
			else
			{
				Destroy(gameObject);				
			}
		}
	}
}
