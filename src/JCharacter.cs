/*
 * Sets the ownership flags other components read. In Awake, a non-enemy character is local and
 * controllable when offline or when its PhotonView belongs to this client. In Start, the local
 * character binds the cameras. Outside Mission mode, the CharacterIndicator is removed and, in a
 * room, the object goes on layer 8 for this client's teammates and 9 otherwise.
 */
using UnityEngine;


public class JCharacter : Photon.MonoBehaviour
{

    public bool isLocal;
    public bool canControl;
    public bool isEnemy;

    [HideInInspector]
    public TpsWeaponManager weaponManager;
    [HideInInspector]
    public TpsIkControl ikControl;
    [HideInInspector]
    public TpsAniControl aniControl;


    void Awake()
    {
        weaponManager = GetComponent<TpsWeaponManager>();
        ikControl = GetComponentInChildren<TpsIkControl>();
        aniControl = GetComponentInChildren<TpsAniControl>();

        //연결되어있지 않을때 캐릭터 소유주이면
        if (!isEnemy)
        {
            if (PhotonNetwork.connected)
            {
                if (photonView.isMine)
                {
                    isLocal = true;
                    canControl = true;
                }
                else
                {

                    isLocal = false;
                    canControl = false;
                }
            }
            else
            {
                isLocal = true;
                canControl = true;
            }
        }
    }

    void Start()
    {
        //if 캐릭터 주인
        if (isLocal && canControl && !isEnemy)
        {
            if (FindObjectOfType<TpsCam>())  FindObjectOfType<TpsCam>().Init(this);
            if (FindObjectOfType<TpsCamRoot>()) FindObjectOfType<TpsCamRoot>().Init(GetComponent<TpsInput>());

        }

        //미션모드가 아닐때
        if (TpsUser.ins.stage.s1.mode != Cynotia.Stage.ObjectiveOfS1.ModeName.Mission)
        {
            //AI제거
            Destroy(GetComponent<CharacterIndicator>());

            if (PhotonNetwork.inRoom)
            {
                string myTeam = (string)PhotonNetwork.player.customProperties["team"];
                string targetTeam = (string)photonView.owner.customProperties["team"];
                // Compares this client's team with the team of the character's owner, so the same
                // character can sit on different layers on different clients.
                if (myTeam == targetTeam)   gameObject.layer = 8;
                else gameObject.layer = 9;

            }
        }
    }
}
