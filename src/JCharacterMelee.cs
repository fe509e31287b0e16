/*
 * Attaches three melee hit colliders to limb bones that JCharacterHealth exposes: the left and
 * right calves and the left forearm. Each instance of p_meleeWeaponCollider is parented to its
 * bone, zeroed in position, turned to a fixed local angle and initialised with a part name. Awake
 * caches the sibling components that Start needs. Start also picks a layer number from whether the
 * character is an enemy.
 */
using UnityEngine;

public class JCharacterMelee : Photon.MonoBehaviour
{
    public GameObject p_sparkMeleeAttack;
    public GameObject p_meleeWeaponCollider;

	TpsWeaponManager weaponManager;
	JCharacter character;
    /// <summary>
    /// TpsAniControl.OnMeleeAttack plays a random clip from this array whenever a non-empty part
    /// name arrives.
    /// </summary>
    public AudioClip[] audio_attackVoices;

    JCharacterHealth health;


    void Awake()
    {
        weaponManager = GetComponent<TpsWeaponManager>();     
        character = GetComponent<JCharacter>();
        health = GetComponent<JCharacterHealth>();
    }

    void Start()
    {
        // 맨손 컴포넌트
        GameObject weaponFootL = Instantiate(p_meleeWeaponCollider) as GameObject;

        weaponFootL.transform.parent = health.calfL.transform;
        weaponFootL.transform.localPosition = Vector3.zero;
        weaponFootL.transform.localEulerAngles = new Vector3(90, 0, 0);

        // The part names match the strings TpsAniControl compares with activeMeleePart, where
        // "footL" and "footR" drop the aim layers during kicks.
        weaponFootL.GetComponent<MeleeWeapon>().Init("footL", 0.2f, 1.0f, 1.0f);

        GameObject weaponFootR = Instantiate(p_meleeWeaponCollider) as GameObject;
        weaponFootR.transform.parent = health.calfR.transform;
        weaponFootR.transform.localPosition = Vector3.zero;
        weaponFootR.transform.localEulerAngles = new Vector3(-90, 0, 0);
        
        weaponFootR.GetComponent<MeleeWeapon>().Init("footR", 0.2f, 1.0f, 1.0f);
        
        GameObject weaponHandL = Instantiate(p_meleeWeaponCollider) as GameObject;
        weaponHandL.transform.parent = health.foreArmL.transform;
        weaponHandL.transform.localPosition = Vector3.zero;
        weaponHandL.transform.localEulerAngles = new Vector3(0, -90, 0);
        
        weaponHandL.GetComponent<MeleeWeapon>().Init("handL", 0.2f, 1.0f, 1.0f);


        // The layer is 20 for an enemy character and 21 otherwise.
        if(character.isEnemy)
            targetLayer = 20;
        else
            targetLayer = 21;
    }

    private int targetLayer;
}
