/*
 * Runs a simple enemy brain as two coroutines: one refreshes the chase target every half second,
 * and the other runs every physics step. On each step it either chases and strikes the target or
 * wanders between random points, always moving through MoveTo.
 */
using UnityEngine;
using System.Collections;

public class JAi : MonoBehaviour
{

    public Transform target;
    JCharacterMovement controller;
    TpsWeaponManager weaponManager;

    float leftTime_wander = 5;
    Vector3 targetPos, moveInput;

    void Awake()
    {
        controller = GetComponent<JCharacterMovement>();
        weaponManager = GetComponent<TpsWeaponManager>();
    }

    void Start()
    {
        // Both coroutines are started by name string, so renaming either one stops it without a
        // compile error.
        StartCoroutine("IEnum_searchTarget");
        StartCoroutine("Fsm");
    }

    //target 탐색
    IEnumerator IEnum_searchTarget()
    {
        while (true)
        {
            //타겟이 없을때, 주변 플레이어 검색
            if (!target)
            {
                GameObject[] objs = GameObject.FindGameObjectsWithTag("Player");
                for (int i = 0; i < objs.Length; i++)
                {
                    // A player qualifies within 10 units and 60 degrees of facing; later matches
                    // overwrite earlier ones, so the last qualifying player in the array wins.
                    if (Vector3.Distance(objs[i].transform.position, transform.position) < 10f && Vector3.Angle(transform.forward, objs[i].transform.position - transform.position) < 60f)
                    {
                        target = objs[i].transform;

                    }
                }
            }
            //타겟이 있을때, 거리 바깥으로 벗어나면 타겟 리셋
            else
            {
                if (Vector3.Distance(target.transform.position, transform.position) > 10f)
                {
                    target = null;
                }
            }
            yield return new WaitForSeconds (0.5f);
        }
    }

    IEnumerator Fsm()
    {
        while (true)
        {
            //추격
            if (target)
            {
                // Moves the chase point 20% of the remaining way toward the target each step.
                targetPos = Vector3.Lerp(targetPos, target.position, 0.2f);
                //멀때
                if (Vector3.Distance(target.transform.position, transform.position) > 2)
                {
                    MoveTo(targetPos, 1);
                }
                //가까우면 공격
                else
                {
                    // Each attack holds melee for 1.5 s, then releases it for 0.7 s, at zero
                    // speed; the target may be cleared meanwhile, hence the fallback to targetPos.
                    float t = 1.5f;
                    weaponManager.weapon.MeleeAttack(true);
                    while (t>0)
                    {
                        t -= Time.fixedDeltaTime;
                        MoveTo(target ? target.position : targetPos, 0);
                        yield return new WaitForFixedUpdate();
                    }
                    weaponManager.weapon.MeleeAttack(false);
                    t= 0.7f;
                    while(t>0)
                    {
                        t -= Time.fixedDeltaTime;
                        MoveTo(target ? target.position : targetPos, 0);
                        yield return new WaitForFixedUpdate();
                    }
                }
            }
            //배회
            else
            {
                leftTime_wander -= Time.fixedDeltaTime;
                // When the timer runs out or the point is within 1 unit, a new wander point and a
                // fresh 3 to 10 second budget are picked.
                if (leftTime_wander > 0 && Vector3.Distance(transform.position, targetPos) > 1)
                {
                    MoveTo(targetPos, 0.4f);
                }
                else
                {
                    leftTime_wander = Random.Range(3f, 10f);
                    // Offsets span -10 to 10 on x but only -10 to 0 on z.
                    targetPos = new Vector3(Random.Range(-10f, 10), 0, Random.Range(-10f, 0f)) + transform.position;
                }
            }
            yield return new WaitForFixedUpdate();
        }
    }

    void MoveTo(Vector3 targetPos, float speed)
    {
        // With speed 0 the input is zero, but targetPos is still passed to UpdateState.
        moveInput = transform.forward * speed;
        controller.UpdateState(moveInput, targetPos);
    }
}
