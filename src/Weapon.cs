/*
 * Handles one held item of a networked character: shooting, grenade throws, melee and reloads.
 * Each public action checks its conditions first. It then sends a Photon RPC to all clients, or,
 * when offline, calls the matching OnRpc_ method directly, so the bullet, sound and animation play
 * on every copy of the character. Ammo is kept in two places: bulletsInMagazine on this component
 * and the reserve in the owner's inventory item. Start fills the magazine from that reserve, and
 * Reload moves rounds between the two.
 */
using UnityEngine;
using System.Collections;
using J;

public class Weapon : MonoBehaviour
{
    public enum UsingHand { Left, Right, Both }

    public ItemInfo.Type typeEnum;
    public UsingHand usingHand;

    public GameObject p_bullet;
    public GameObject p_fireSpark;
    public Transform fireRoot, aimTransform, camRoot, mesh;
    public Transform leftHandTarget;
    public AudioClip audio_shot;
    public AudioClip audio_reload;
    public Vector3 fireRecoil;

    /// <summary>
    /// Integer form of typeEnum, set in Awake so it is ready before Start uses it as the index into
    /// TpsUser.ins.equipedItems and compares it against ItemInfo.Type values.
    /// </summary>
    [HideInInspector] public int type;
    [HideInInspector] public float power, attackInterval;
    [HideInInspector] public int magazineSize, bulletsInMagazine;
    [HideInInspector] public Vector3 initLocalPos;
    [HideInInspector] public Quaternion initLocalRot;

    PhotonView pview;
    Animator anim;
    TpsAniControl ani;
    TpsCam cam;
    TpsWeaponManager weaponManager;
    ItemSelector itemSelector;
    InvenItemInfo invenItem;
    JCharacterMovement movement;
    public float fpsModeFov = 30;

    void Awake()
    {
        initLocalPos = transform.localPosition;
        initLocalRot = transform.localRotation;

        type = (int)typeEnum;
    }

    void Start()
    {
        if (GetComponent<TrailRenderer>()) GetComponent<TrailRenderer>().enabled = false;
        // The PhotonView sits on the character's root object, not on the weapon itself.
        pview = transform.root.gameObject.GetPhotonView();
        anim = GetComponentInParent<Animator>();
        ani = GetComponentInParent<TpsAniControl>();
        movement = GetComponentInParent<JCharacterMovement>();
        weaponManager = GetComponentInParent<TpsWeaponManager>();

        // Weapon meshes follow the owner's layer: an owner on 8 moves them to 22, and one on 9
        // moves them to 23. Any other layer leaves them unchanged.
        if (weaponManager.gameObject.layer == 8)
            Methods.ChangeLayersRecursively(transform, 22);
        else if (weaponManager.gameObject.layer == 9)
            Methods.ChangeLayersRecursively(transform, 23);

        // Only the local owner, or any copy when offline, reads stats and ammo from the local
        // inventory. Remote copies do not set power, attackInterval or the magazine here.
        if (!PhotonNetwork.connected || pview.isMine)
        {
            cam = FindObjectOfType<TpsCam>();
            itemSelector = FindObjectOfType<ItemSelector>();

            // An empty slot leaves invenItem null, and the fire methods check for that before
            // trying to reload.
            invenItem = TpsUser.ins.equipedItems[type];
            if (invenItem != null)
            {
                power = invenItem.itemInfo.power;
                attackInterval = invenItem.itemInfo.fireRate;
                magazineSize = invenItem.itemInfo.magazine;
                bulletsInMagazine = Mathf.Min(magazineSize, invenItem.bulletQuantity);

                // The magazine starts full as far as the reserve allows, and its rounds come out of
                // the reserve. A 30-round magazine with 90 in reserve leaves 60; with 12 it holds 12.
                invenItem.bulletQuantity -= bulletsInMagazine;
            }
        }
    }
    void Update()
    {
        // Recoil eases back toward zero every frame. At 60 fps each frame keeps about 1 - 10/60 ≈
        // 83% of the previous offset.
        fireRecoil = Vector3.Lerp(fireRecoil, Vector3.zero, Time.deltaTime * 10f);
    }

    // Attack
    public void RepeatingFire()
    {
        if (bulletsInMagazine > 0)
        {
            // The coroutine is started by name so that Stop_repeatShot can stop it by name. No
            // firing starts while a reload animation is active.
            if (!ani.isReloading) StartCoroutine("IEnum_repeatShot");
        }
        else
        {
            if (invenItem != null && invenItem.bulletQuantity > 0)
                Reload();
        }
    }
    public void SingleFire()
    {
        if (bulletsInMagazine > 0)
        {
            // A single shot uses the muzzle's own rotation, whereas repeat fire aims at the camera
            // target.
            if (PhotonNetwork.connected) pview.RPC("Rpc_fire", PhotonTargets.All, fireRoot.position, fireRoot.rotation);
            else OnRpc_fire(fireRoot.position, fireRoot.rotation);
        }
        else
        {
            if (invenItem != null && invenItem.bulletQuantity > 0)
                Reload();
        }
    }
    public void ThrowGrenade()
    {
        if (PhotonNetwork.connected)
        {
            // Online, only the owner sends the throw. Calls on other copies do nothing.
            if (pview.isMine)
                pview.RPC("Rpc_throwGrenade", PhotonTargets.All, transform.position, transform.rotation, cam.aimTargetPos - transform.position);
        }
        else
            StartCoroutine(IEnum_throwGrenade(transform.position, transform.rotation, cam.aimTargetPos - transform.position));
    }
    public void OnRpc_throwGrenade(Vector3 pos, Quaternion rot, Vector3 throwDir)
    {
        StartCoroutine(IEnum_throwGrenade(pos, rot, throwDir));
    }
    IEnumerator IEnum_throwGrenade(Vector3 pos, Quaternion rot, Vector3 throwDir)
    {
        // The throw animation plays on layer 1, and the release waits 0.2 s so that it lines up
        // with the animation.
        anim.CrossFade("Rifle_Grenade_Throw_Far", 0.03f, 1);
        audio.PlayOneShot(audio_shot);
        yield return new WaitForSeconds(0.2f);

        // The held item itself becomes the projectile. It is detached, made solid and dynamic,
        // then placed at the pose sent in the RPC so that every client launches from the same
        // point.
        transform.parent = null;
        transform.collider.isTrigger = false;
        transform.rigidbody.isKinematic = false;
        transform.position = pos;
        transform.rotation = rot;
        // throwDir is not normalized, so a farther aim point throws harder. With fixedDeltaTime
        // 0.04 and a target 10 units away, the force is 280 along the aim plus 120 upward.
        transform.rigidbody.AddForce((throwDir * 700f + Vector3.up * 3000f) * Time.fixedDeltaTime);

        GetComponent<Grenade>().Init(weaponManager.gameObject, power);

        // After the throw, every client switches back to lastWeapon, where there is one (a copy made
        // while its owner held the grenade has none).
        if (weaponManager.lastWeapon) weaponManager.weapon = weaponManager.lastWeapon.GetComponent<Weapon>();
        anim.SetInteger("WeaponType", weaponManager.weapon.type);

        // Inventory counts and UI change only on the owner's side, and it tells the room the weapon
        // it holds again, as a selection does.
        if (!PhotonNetwork.connected || pview.isMine)
        {
            // The grenade count drops by one on the owner's slot for this item type.
            TpsUser.ins.equipedItems[type].bulletQuantity--;
            TpsUser.ins.currentEquipIndex = weaponManager.weapon.type;
            if (PhotonNetwork.connected)
                PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "selectedItemCategory", weaponManager.weapon.type } });
            itemSelector.selectedIndex = weaponManager.weapon.type;
            weaponManager.ChangeUI(weaponManager.weapon.type);
        }
        // This flag is cleared on every client, not only on the owner's side.
        weaponManager.isWeaponChanging = false;

        transform.FindChild("trail").gameObject.SetActive(true);
        GetComponentInChildren<TrailRenderer>().autodestruct = true;
        yield return new WaitForSeconds(0.2f);
        // The layer changes 0.2 s after release, once the trail is already running.
        this.gameObject.layer = 13;
    }
    public void MeleeAttack(bool isAttackStart)
    {
        if (isAttackStart)
        {
            if (PhotonNetwork.connected)
            {
                // Start and stop take the same path: online, only the owner with a valid
                // PhotonView broadcasts. Offline, the RPC handler runs directly.
                if (pview && pview.isMine)
                    pview.RPC("Rpc_meleeAttack", PhotonTargets.All, true);
            }
            else OnRpc_meleeAttack(true);
        }
        else
        {
            if (PhotonNetwork.connected)
            {
                if (pview && pview.isMine)
                    pview.RPC("Rpc_meleeAttack", PhotonTargets.All, false);
            }
            else OnRpc_meleeAttack(false);
        }
    }
    public void OnRpc_meleeAttack(bool isAttackStart)
    {
        if (isAttackStart)
        {
            // Unarmed attacks depend on speed. Above 6.5 the character does a flash kick, above
            // 4.5 a light strike, and otherwise a punch; in the air it does a sky kick. At speed 5
            // it plays Melee_Unarmed_Light_A3. The fade value is divided by the current state's
            // length because CrossFade measures duration as a fraction of the state.
            if (type == (int)ItemInfo.Type.Fist) // unarmed
            {
                if (movement.onGround)
                {
                    if (movement.rigidbody.velocity.magnitude > 6.5f)
                        anim.CrossFade("RO_FlashKick", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);
                    else if (movement.rigidbody.velocity.magnitude > 4.5f)
                        anim.CrossFade("Melee_Unarmed_Light_A3", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);
                    else
                        anim.CrossFade("Fists_Punch_L", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);
                }
                else
                    anim.CrossFade("Melee_skyKick", 0.2f / anim.GetCurrentAnimatorStateInfo(0).length);
            }
            else anim.CrossFade("Right Hook [Head]", 0.04f, 0);
        }
        else
        {
            // Restarting the coroutine keeps two stop sequences from running at once when releases
            // come quickly.
            StopCoroutine("IEnum_stopMelee");
            StartCoroutine("IEnum_stopMelee");
        }
    }
    IEnumerator IEnum_stopMelee()
    {
        // The code waits until layer 0 has left any transition, so the state checked below is the
        // one actually playing.
        while (true)
        {
            if (anim.IsInTransition(0)) yield return null;
            else break;
        }
        if (type == (int)ItemInfo.Type.Fist)
        {
            // Kick states are left to finish on their own. Only other unarmed states fade back to
            // the unarmed strafe.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("RO_FlashKick")
                || anim.GetCurrentAnimatorStateInfo(0).IsName("Melee_skyKick")
                || anim.GetCurrentAnimatorStateInfo(0).IsName("Melee_Unarmed_Light_A3"))
            {
            }
            else anim.CrossFade("Strafe_noEquip", 0.2f / anim.GetCurrentAnimatorStateInfo(0).length);
        }
        else anim.CrossFade("StrafeMelee", 0.2f, 0);

        yield return new WaitForSeconds(0.3f);
        // Clearing the active part 0.3 s after release ends the melee hit window.
        ani.activeMeleePart = string.Empty;
    }
    IEnumerator IEnum_repeatShot()
    {
        while (true)
        {
            // Repeat fire shoots once every attackInterval seconds until the magazine is empty,
            // then calls Reload and exits. Reload's StopAllCoroutines would end this loop in any
            // case.
            if (bulletsInMagazine <= 0)
            {
                Reload();
                break;
            }
            if (PhotonNetwork.connected)
            {
                // In FPS mode the shot follows the muzzle's forward direction. Otherwise it aims
                // from the muzzle at the camera's aim point.
                if (cam.isFpsMode) pview.RPC("Rpc_fire", PhotonTargets.All, fireRoot.position, Quaternion.LookRotation(fireRoot.forward));
                else pview.RPC("Rpc_fire", PhotonTargets.All, fireRoot.position, Quaternion.LookRotation(cam.aimTargetPos - fireRoot.position));
            }
            else
            {
                if (cam.isFpsMode) OnRpc_fire(fireRoot.position, Quaternion.LookRotation(fireRoot.forward));
                else OnRpc_fire(fireRoot.position, Quaternion.LookRotation(cam.aimTargetPos - fireRoot.position));
            }
            yield return new WaitForSeconds(attackInterval);
        }
    }
    public void Stop_repeatShot()
    {
        StopCoroutine("IEnum_repeatShot");
    }
    public void OnRpc_fire(Vector3 pos, Quaternion rot)
    {
        // An inactive object cannot start coroutines, so a hidden copy skips the whole shot,
        // including the magazine decrement.
        if (gameObject.GetActive())
            StartCoroutine(IEnum_onRpcFire(pos, rot));
    }
    IEnumerator IEnum_onRpcFire(Vector3 pos, Quaternion rot)
    {
        // Shotgun and launcher rounds are given the owner object, while other bullets are given
        // the PhotonView, along with power.
        if (type == (int)ItemInfo.Type.Pistol) // 권총
        {
            Instantiate(p_fireSpark, pos, rot);
            GameObject go = Instantiate(p_bullet, pos, rot) as GameObject;
            go.GetComponent<Bullet>().Init(pview, power);
            audio.PlayOneShot(audio_shot);
            anim.Play("Pistol_ShootOnce", 1);
            // The random kick is mostly backward (z) with a little upward lift, and Update then
            // eases it back out.
            fireRecoil = new Vector3(Random.Range(-0.0005f, 0.0005f), Random.Range(0.0009f, 0.0018f), Random.Range(0.006f, 0.012f));
            // The magazine count drops on each client that runs the shot.
            bulletsInMagazine--;

            yield return new WaitForSeconds(0.2f);
            anim.CrossFade("Pistol_Idle", 0.03f, 1);
        }
        else // 라이플
        {
            Instantiate(p_fireSpark, pos, rot);
            GameObject go = Instantiate(p_bullet, pos, rot) as GameObject;
            if (type == (int)ItemInfo.Type.ShotGun)
                go.GetComponent<BulletShotGun>().Init(weaponManager.gameObject, power);
            else if (type == (int)ItemInfo.Type.Launcher)
                go.GetComponent<BulletGrenadeLauncher>().Init(weaponManager.gameObject, power);
            else
                go.GetComponent<Bullet>().Init(pview, power);

            audio.PlayOneShot(audio_shot);
            anim.Play("Rifle_shootOnce", 1);
            fireRecoil = new Vector3(Random.Range(-0.0005f, 0.0005f), Random.Range(0.0009f, 0.0018f), Random.Range(0.006f, 0.012f));
            bulletsInMagazine--;

            yield return new WaitForSeconds(0.05f);
            // Layer 1 returns to idle 0.05 s after a rifle shot, compared with 0.2 s for the
            // pistol.
            anim.Play("Idle_rifle", 1);
        }
    }
    public void Reload()
    {
        if (!ani.isReloading && invenItem.bulletQuantity > 0)
        {
            // Stopping all coroutines ends repeat fire and any pending shot before the reload
            // animation starts.
            StopAllCoroutines();

            if (PhotonNetwork.connected)
                pview.RPC("Rpc_reload", PhotonTargets.All);
            else OnRpc_reload();

            // Rounds move immediately on the calling side, not in the RPC. Example: magazine 30
            // with 7 loaded and 10 in reserve gives min(23, 10) = 10, leaving 17 loaded and 0 in
            // reserve.
            int reloadingBullet = Mathf.Min(magazineSize - bulletsInMagazine, invenItem.bulletQuantity);
            bulletsInMagazine += reloadingBullet;
            invenItem.bulletQuantity -= reloadingBullet;
        }
    }
    public void OnRpc_reload()
    {
        // Every client stops its own fire coroutines as well, so remote shot animations end when
        // the reload starts.
        StopAllCoroutines();

        audio.PlayOneShot(audio_reload);

        // A fist plays only the sound.
        if (type == (int)ItemInfo.Type.Pistol)
            anim.CrossFade("Pistol_Reload_2", 0.1f, 1);
        else if (type == (int)ItemInfo.Type.MachineGun || type == (int)ItemInfo.Type.Rifle || type == (int)ItemInfo.Type.ShotGun || type == (int)ItemInfo.Type.Launcher)
            anim.CrossFade("Rifle_Reload_2", 0.1f, 1);
    }
    IEnumerator IEnum_oneShot()
    {
        // Plays one rifle shot on layer 1, then returns to the idle state after 0.2 s.
        anim.Play("Rifle_ShootOnce", 1);
        yield return new WaitForSeconds(0.2f);
        anim.Play("Rifle_Idle", 1);
    }
}
