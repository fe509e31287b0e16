/*
 * Counts this session's gold, kills and deaths, and passes each change to User. Kills and deaths
 * are also published as Photon player properties so other clients can read them.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class ScoreManager : MonoBehaviour
{
    public int goldEarning;
    public int kills;
    public int deaths;

    public void ChangeGoldEarning(int delta)
    {
        goldEarning += delta;

        Cynotia.User.ins.ChangeGold(delta, () =>
        {
           
        });
    }

    public void AddKills()
    {
        kills++;
        Cynotia.User.ins.AddKills();
        PhotonPlayer myself = PhotonNetwork.player;
        Hashtable hash = new Hashtable();
        // Publishes this component's own count, which overwrites the value that MultiGameManager
        // resets to 0 at spawn.
        hash.Add("kills", kills);
        myself.SetCustomProperties(hash);
    }

    public void AddDeaths()
    {
        print("add death...");
        deaths++;
        Cynotia.User.ins.AddDeaths();
        PhotonPlayer myself = PhotonNetwork.player;
        Hashtable hash = new Hashtable();
        hash.Add("deaths", deaths);
        myself.SetCustomProperties(hash);
    }
}
