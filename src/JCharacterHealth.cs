/*
 * Tracks one character's health and stamina and turns hits into synchronized damage and death.
 * Online, only the client owning the attacker sends Rpc_applyDmg to all, and each client lowers
 * its own hp; ChangeHp also writes hp into the owner's custom properties. At zero hp, Die scores
 * the kill, switches to ragdoll and disables control components. IEnum_afterDie then pushes the
 * body and, on the owning client, respawns and destroys the networked object. Stamina runs only
 * for the local character.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;

public class JCharacterHealth : Photon.MonoBehaviour
{

    //소유자 hp 이벤트는 여기에서만 처리..

    [HideInInspector]
    public bool isUntouchable = true;
    [HideInInspector]
    public float hp, stamina;
    /// <summary>
    /// Set from hp in Start and cleared only by Die; the RPC handlers return early once it is
    /// false.
    /// </summary>
    bool isAlive = true;

    public DamageReceiver pelvis;
    public DamageReceiver thighL;
    public DamageReceiver calfL;
    public DamageReceiver thighR;
    public DamageReceiver calfR;
    public DamageReceiver upperArmL;
    public DamageReceiver foreArmL;
    public DamageReceiver upperArmR;
    public DamageReceiver foreArmR;
    public DamageReceiver spine;
    public DamageReceiver head;

    JCharacter character;
    Animator anim;
    TpsInput input;

    //audio
    public AudioClip audio_medikit;
    public AudioClip[] audio_hitVoices;
    public AudioClip clip_jumpLanding;

    void Awake()
    {
        character = GetComponent<JCharacter>();
        anim = GetComponentInChildren<Animator>();
        input = GetComponent<TpsInput>();
    }

    void Start()
    {
        if (character.isLocal)
        {
            hp = TpsUser.ins.initHp;
            stamina = TpsUser.ins.initStamina;
            StartCoroutine("IEnum_staminaFsm");
        }

        //ragdoll..
        bool isEnemy = GetComponent<JCharacter>().isEnemy;
        isAlive = hp > 0 ? true : false;
        pelvis.Init("pelvis", 0.8f, photonView, isAlive, isEnemy);
        thighL.Init("thighL", 0.8f, photonView, isAlive, isEnemy);
        calfL.Init("calfL", 0.8f, photonView, isAlive, isEnemy);
        thighR.Init("thighR", 0.8f, photonView, isAlive, isEnemy);
        calfR.Init("calfR", 0.8f, photonView, isAlive, isEnemy);
        upperArmL.Init("upperArmL", 0.8f, photonView, isAlive, isEnemy);
        foreArmL.Init("foreArmL", 0.8f, photonView, isAlive, isEnemy);
        upperArmR.Init("upperArmR", 0.8f, photonView, isAlive, isEnemy);
        foreArmR.Init("foreArmR", 0.8f, photonView, isAlive, isEnemy);
        spine.Init("spine", 0.8f, photonView, isAlive, isEnemy);
        head.Init("head", 1, photonView, isAlive, isEnemy);





        //이미 사망상태일때
        if (!isAlive)
        {
            // A character that starts dead gets most of the shutdown Die performs, without ragdoll
            // activation or network steps.
            GetComponent<JCharacterMovement>().enabled = false;
            GetComponent<TpsInput>().enabled = false;
            GetComponent<TpsWeaponManager>().enabled = false;
            GetComponentInChildren<Animator>().enabled = false;
            GetComponentInChildren<TpsAniControl>().enabled = false;
            GetComponentInChildren<TpsIkControl>().enabled = false;
            GetComponentInChildren<RootMotion.FinalIK.AimIK>().Disable();
            GetComponentInChildren<RootMotion.FinalIK.FullBodyBipedIK>().Disable();
        }
        //살아있을때 untouchable타임 5초 주기
        else
        {
            // isUntouchable starts true, so a live character ignores hits for 5 seconds after
            // spawning; ApplyDmg checks it only when connected.
            LeanTween.delayedCall(5, () => isUntouchable = false);
        }
    }

    void ChangeHp(float hpDelta)
    {
        hp += hpDelta;
        // hp is clamped at 0 but has no upper cap, so healing can raise it past the starting
        // value.
        hp = Mathf.Max(0, hp);

        //if 온라인일때 hp 변경
        if (!PhotonNetwork.connected)
            return;
        PhotonPlayer p = photonView.owner;
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
        hash.Add("hp", hp);
        p.SetCustomProperties(hash);

    }

    IEnumerator IEnum_staminaFsm()
    {
        while (true)
        {
            //if 스태미나가 0이하이면 스프린트 리셋
            if (input.isSprint)
            {
                // Each 0.3 s tick drains 4 while sprinting or restores 1 otherwise; e.g. starting
                // at 40, sprinting empties it in 10 ticks (3 s) and refilling takes 40 ticks (12
                // s).
                if (stamina > 0)
                {
                    stamina -= 4f;
                }
                else
                {
                    // At zero, sprint is forced off and the loop pauses 5 s plus the normal 0.3 s
                    // before regeneration starts.
                    stamina = 0f;
                    input.isSprint = false;
                    yield return new WaitForSeconds(5f);
                }
            }
            else
            {
                if (stamina < TpsUser.ins.initStamina)
                {
                    stamina += 1;
                }
                else
                {
                    stamina = TpsUser.ins.initStamina;
                }
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    public void UseMedikt(PhotonPlayer user, float power)
    {
        audio.PlayOneShot(audio_medikit);
        // hp changes locally first; the RPC then has every client reread the published hp, but
        // only when the user owns this character.
        ChangeHp(power);
        photonView.RPC("Rpc_useMedikt", PhotonTargets.All, user, power);
    }

    [RPC]
    void Rpc_useMedikt(PhotonPlayer user, float power)
    {
        if (!isAlive)
            return;
        if (photonView.owner == user)
        {
            hp = (float)photonView.owner.customProperties["hp"];
        }
    }

    public void ApplyDmg(GameObject attaker, float dmg, string dmgPart, Vector3 attackDir)
    {

        if (PhotonNetwork.connected)
        {
            if (isUntouchable)
                return;
            // Only the client owning the attacking object broadcasts, so one hit produces one RPC
            // rather than one per client.
            if (attaker.GetPhotonView().owner != PhotonNetwork.player)
                return;

            photonView.RPC("Rpc_applyDmg", PhotonTargets.All, attaker.GetPhotonView().owner, dmg, dmgPart, attackDir);
        }
        else
        {
            Rpc_applyDmg(attaker.GetPhotonView().owner, dmg, dmgPart, attackDir);
        }


    }



    [RPC]
    void Rpc_applyDmg(PhotonPlayer attacker, float dmg, string dmgPart, Vector3 attackDir)
    {
        if (!isAlive)
            return;

        audio.PlayOneShot(audio_hitVoices[Random.Range(0, audio_hitVoices.Length)]);

        //if 내가 소유..
        if (photonView.isMine)
        {
                       TpsHudManager.ins.ShowBloodEffect();
        }
        else if(PhotonNetwork.player == attacker)
        {
            TpsHudManager.ins.ShowHitMark();
            //if 헤드샷..
            if(dmgPart =="head")
                JUi.instance.PopInGameMessage("Head Shot!", 3f);
        }



        // Head hits are doubled after the hit feedback, on every client; e.g. 25 damage to the
        // head removes 50 hp.
        if (dmgPart == "head")
        {
            dmg *= 2;
        }

        ChangeHp(-dmg);

        if (hp <= 0)
        {
            // The doubled damage becomes Die's power, which IEnum_afterDie receives halved; e.g.
            // 50 becomes a push of 25 along attackDir.
            Die(dmg * (1f), attackDir, attacker);
        }

    }

    public void ApplyExplosionDmg(GameObject attaker, float dmg, Vector3 attackDir)
    {
        if (isUntouchable)
            return;
        // Offline (single play) the hit is applied here, as in ApplyDmg.
        if (!PhotonNetwork.connected)
        {
            Rpc_applyDmg(attaker.GetPhotonView().owner, dmg, string.Empty, attackDir);
            return;
        }
        if (attaker.GetPhotonView().owner != PhotonNetwork.player)
            return;

        photonView.RPC("Rpc_applyDmg", PhotonTargets.All, attaker.GetPhotonView().owner, dmg, string.Empty, attackDir);
    }

    [RPC]
    public void Rpc_applyMeleeAttack(PhotonPlayer attacker, float power, string dmgPart, Vector3 attackerDir)
    {
        if (isUntouchable)
            return;
        if (!isAlive)
            return;

        //if PV owner이면
        if (photonView.isMine)
        {
            TpsHudManager.ins.ShowBloodEffect();
        }
        else if(PhotonNetwork.player==attacker)
        {
            TpsHudManager.ins.ShowHitMark();
        }

        // The attack direction is taken into local space and negated; z below -0.2 deals 1.5x
        // damage and plays the back-hit animation, e.g. power 10 removes 15 hp.
        Vector3 damageDir = -transform.InverseTransformDirection(attackerDir);

        if (damageDir.z < -0.2f)
        {
            ChangeHp(-power * 1.5f);
        }
        else
        {
            ChangeHp(-power);
        }

        if (hp > 0)
        {
            if (damageDir.z < -0.2f)
            {
                anim.Play("Hit_back_highPower");
            }
            else
            {
                anim.Play("Hit_front_middlePower");
            }
        }
        else
        {
            Die(power, attackerDir, attacker);
        }
    }

    void OnCollisionEnter(Collision col)
    {
        // Fall speed is read from the animator's "Up" parameter; below -18, hp drops by three
        // times it, e.g. -20 costs 60 hp, applied directly rather than through ChangeHp, so it is
        // neither clamped nor published.
        float up = anim.GetFloat("Up");
        //if 높은곳에서 떨어져 다중접합 발생시
        if (up < -18)
        {
            hp += up * 3f;

            if (character.isLocal && character.canControl)
            {
                TpsHudManager.ins.ShowBloodEffect();
            }


            //if 사망했으면
            if (hp < 0)
            {
                // Fall deaths pass no attacker, so no kill is credited; the push is 0.3 times the
                // fall speed, straight up.
                Die(up * -0.3f, Vector3.up, null);
            }
            //if 생존...
            else
            {
                audio.PlayOneShot(clip_jumpLanding);
            }
        }
    }

    void Die(float power, Vector3 attackDir, PhotonPlayer attaker)
    {
        isAlive = false;

        //if 온라인이면..
        if (PhotonNetwork.connected)
        {
            //if 적 아군으로 구분해서 점수 획득 ..
            string killerTeam = attaker != null ? (string)attaker.customProperties["team"] : null;
            // Only the killer's client awards the kill, posts the message and raises its team's
            // room score; only the victim's owner records a death.
            if (PhotonNetwork.player == attaker)
            {
                int exp = (int)photonView.owner.customProperties["lv"];
                TpsUser.ins.AddKill(exp);
                string s = attaker.name + " kills " + photonView.owner.name;
                ChatAndMsgManager.ins.CastMsg(s);

                if (killerTeam == "red")
                {
                    //pun
                    PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "scoreRed", (int)PhotonNetwork.room.customProperties["scoreRed"] + 1 } });
                }
                else if (killerTeam == "blue")
                {
                    //pun
                    PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "scoreBlue", (int)PhotonNetwork.room.customProperties["scoreBlue"] + 1 } });
                }

            }
            else if (PhotonNetwork.player == photonView.owner)
            {
                TpsUser.ins.AddDeath();
            }

            photonView.enabled = false;
            GetComponent<CharacterNetControl>().enabled = false;
        }

        // The root rigidbody becomes kinematic before each part receiver switches to ragdoll.
        rigidbody.isKinematic = true;
        DamageReceiver[] rec = GetComponentsInChildren<DamageReceiver>();
        foreach (DamageReceiver r in rec)
        {
            r.ActivateRagdoll();
        }

        Destroy(GetComponentInChildren<JCharacterFootStep>());
        GetComponent<JCharacterMovement>().enabled = false;
        GetComponent<TpsInput>().enabled = false;
        GetComponent<TpsWeaponManager>().enabled = false;
        GetComponentInChildren<Animator>().enabled = false;
        GetComponentInChildren<TpsAniControl>().enabled = false;
        GetComponentInChildren<TpsIkControl>().enabled = false;
        GetComponentInChildren<RootMotion.FinalIK.AimIK>().Disable();
        GetComponentInChildren<JCharacter>().enabled = false;
        GetComponentInChildren<JCharacterMelee>().enabled = false;
        GetComponentInChildren<JCharacterHealth>().enabled = false;




        StartCoroutine(IEnum_afterDie(attackDir, power * 0.5f));

    }
    IEnumerator IEnum_afterDie(Vector3 attackDir, float power)
    {
        // Waits one frame after the ragdoll switch; each pushed part gets attackDir times power
        // plus 10 upward as an instant velocity change.
        yield return null;
        pelvis.rigidbody.AddForce(attackDir * power + Vector3.up * 10, ForceMode.VelocityChange);
        spine.rigidbody.AddForce(attackDir * power + Vector3.up * 10, ForceMode.VelocityChange);
        head.rigidbody.AddForce(attackDir * power + Vector3.up * 10, ForceMode.VelocityChange);

        yield return new WaitForSeconds(3);

        // After 3 s, only the owning client unparents the camera, spawns a new character for the
        // same team and destroys the networked object.
        if (photonView.isMine)
        {
            FindObjectOfType<TpsCam>().transform.parent = null;
            FindObjectOfType<DeathMatchManager>().Spawn((string)photonView.owner.customProperties["team"]);
            PhotonNetwork.Destroy(photonView);
        }

    }
}
