/*
 * Splits one shot into bulletsPerOneShot bullets at this point, each turned by up to five degrees
 * on each axis and given the shooter's PhotonView and the same power, then removes itself.
 */
using UnityEngine;

public class BulletShotGun : MonoBehaviour {

    public GameObject p_bullet;
    public int bulletsPerOneShot = 5;

    public void Init(GameObject shooter, float bulletPower)
    {
        for (int i = 0; i < bulletsPerOneShot; i++)
        {
            Quaternion randRot = Quaternion.Euler(Random.insideUnitSphere * 5) * transform.rotation;
            GameObject go = Instantiate(p_bullet, transform.position, randRot) as GameObject;
            go.GetComponent<Bullet>().Init(shooter.GetPhotonView(), bulletPower);
        }
        Destroy(gameObject);
    }
}
