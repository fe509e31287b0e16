/*
 * Shield equipment whose capacity and recharge rate grow with the equipment level and are pushed
 * into the parent Destroyable's shieldHp. IEnum_recharge waits rechargeDelay, then refills
 * shieldHp every physics step while pulsing the material's tint alpha, turning the shield to face
 * backwards and raising the hum's pitch. It finally fades the tint out.
 */
using J;
using System.Collections;
using UnityEngine;

namespace Cynotia
{
    public class Shield : Equipment
    {
        public float hp;
        public float rechargeSpeed = 6;
        public float rechargeDelay = 5;
        public AudioClip sound_onShieldGenerated;

        Destroyable destroyable;

        float initHp;
        float initRechargeSpeed;

        Quaternion lastRot;

        public override void Init(S s)
        {
            base.Init(s);
            destroyable = GetComponentInParent<Destroyable>();
            // The inspector values are kept as the level-1 base that UpdateStat scales from, so
            // Init must run before any UpdateStat.
            initHp = hp;
            initRechargeSpeed = rechargeSpeed;
            UpdateStat(s);
        }

        public override void UpdateStat(S s)
        {
            base.UpdateStat(s);
            // Example: initHp 20 and rechargeSpeed 6 at lv 3 give hp 22 and rechargeSpeed 6.2;
            // setting shieldHp here also refills the shield.
            hp = initHp + (s.lv - 1) * 1;
            rechargeSpeed = initRechargeSpeed + (s.lv - 1) * 0.1f;
            destroyable.shieldHp = hp;
        }

        public override string GetDescription()
        {
            string desc = string.Empty;
            desc += JLang.Get("Shield Hp : ", "쉴드량 : ") + hp.ToString("0.0");
            desc += "\n" + JLang.Get("Recharge speed : ", "회복속도 : ") + rechargeSpeed.ToString("0.0");

            return desc;
        }

        public IEnumerator IEnum_recharge()
        {
            audio.Stop();
            audio.pitch = 0.6f;
            yield return new WaitForSeconds(rechargeDelay);

            Color color = renderer.material.GetColor("_TintColor");
            renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0));

            audio.Play();
            transform.localEulerAngles = new Vector3(0, 180, 0);
            LeanTween.value(gameObject, t =>
            {
                renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, t));
            }, 0, 1, 1)
            .setEase(LeanTweenType.easeInOutSine)
            .setLoopPingPong();

            while (destroyable.shieldHp < hp)
            {
                transform.rotation = Quaternion.Lerp(lastRot,
                    Quaternion.LookRotation(-transform.root.forward),
                    Time.fixedDeltaTime * 2.5f);
                audio.pitch = Mathf.Min(audio.pitch + Time.fixedDeltaTime * 0.5f,
                        0.8f - Mathf.Max(0, (destroyable.shieldHp / hp - 0.9f) * 5));
                // With rechargeSpeed 6 and a 0.02 s fixed step this adds 0.12 per step, 6 per
                // second.
                destroyable.shieldHp += Time.fixedDeltaTime * rechargeSpeed;

                lastRot = transform.rotation;

                yield return new WaitForFixedUpdate();
            }

            // The last step can overshoot, so the value is clamped to hp before the pulse tween is
            // cancelled and the tint fades from its current alpha to 0 over 1 s.
            destroyable.shieldHp = hp;

            audio.Stop();
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, t =>
            {
                renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, t));
            }
            , renderer.material.GetColor("_TintColor").a, 0, 1)
            .setEase(LeanTweenType.easeOutSine);
        }
    }
}
