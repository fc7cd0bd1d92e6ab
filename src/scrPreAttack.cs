/*
 * A Unity 2D projectile that flies in a fixed direction, removes itself after three seconds, and
 * damages whatever it touches based on its own tag. PlayerAttack bullets hurt Enemy bodies or
 * EnemyShield triggers, and EnemyAttack bullets hurt Player bodies or PlayerShield triggers.
 * Against bodies, the damage is reduced by the target's Def, halved, subtracted from its HP,
 * copied into an HP slider found by name, and shown as a rounded number over the target. Against
 * shields, the unmodified damage is subtracted, and the shield object is removed at zero HP or
 * less.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class scrPreAttack : MonoBehaviour
{
    /// <summary>
    /// Raw attack power at spawn. A body hit overwrites it with the reduced, halved value, and
    /// CreatDamageText then reads it, so the number shown is the damage after defense.
    /// </summary>
    public float floatDamage;

    //이동속도
    public float speed;

    //이동할 방향
    public Vector2 _Vertor2Satr = Vector2.zero;

    public GameObject preDamegeText;

    /// <summary>
    /// Tint applied to the SpriteRenderer in Start; the default opaque white leaves the sprite
    /// unchanged.
    /// </summary>
    public Color32 colorAttack = new Color32(255, 255, 255, 255);
    void Awake()
    {
        // These settings are global, so every projectile's Awake reapplies the same 60 fps cap
        // with vSync off.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
    }
    // Use this for initialization
    void Start()
    {
        // Overwrites any speed set in the Inspector or before Start, so every projectile moves at
        // 30 units per second.
        speed = 30.0f;
        this.GetComponent<SpriteRenderer>().color = colorAttack;
        // Started by name, so the string must match the coroutine's method name. This limits the
        // lifetime of bullets that hit nothing.
        StartCoroutine("DestroyObject");
    }
    IEnumerator DestroyObject()
    {
        yield return new WaitForSeconds(3.0f);
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        // Translate uses local space by default, so the direction is relative to the bullet's
        // rotation; a zero vector leaves the bullet in place.
        transform.Translate(_Vertor2Satr * speed * Time.deltaTime);

    }




    /// <summary>
    /// Non-trigger colliders are bodies, whose HP is reduced with defense applied, while trigger
    /// colliders are shields with flat HP. The bullet's own tag decides which side it can damage.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {

        // Destroy takes effect at the end of the frame, so the rest of this method still runs
        // after it and can still read floatDamage.
        if (tag == "PlayerAttack" && !coll.isTrigger) 
        {
            //총알이 "Enemy" 태그를 가진 오브젝트와 충돌했을때
            if (coll.gameObject.tag == "Enemy")
            {
                //충돌한 총알을 Destroy
                Destroy(gameObject);

                //적에 타격대미지(산출방식==임의 계산):공격력*몹방어감쇠
                if (SceneManager.GetActiveScene().name == "scBattleFight")
                {
                    scrFightEnemy ScrtEnemyShield = coll.GetComponent<scrFightEnemy>();

                    //몹의 방어력(Def)이 0보다 양수일때
                    if (ScrtEnemyShield.floatDef >= 0)
                    {
                        // Positive Def shrinks damage toward zero: 40 damage against Def 60 gives
                        // 40*100/160 = 25.
                        floatDamage = floatDamage * 100 / (100 + ScrtEnemyShield.floatDef);
                    }
                    else
                    {
                        // Negative Def pushes the multiplier toward 2: with Def -25, computed in
                        // floating point, it is 2 - 100/125 = 1.2, so 40 becomes 48. At Def 0 both
                        // formulas give a multiplier of 1.
                        floatDamage = floatDamage * (2-100 / (100 - ScrtEnemyShield.floatDef));
                    }

                    // Continuing the examples, 25 becomes 12.5 and 48 becomes 24 before being
                    // taken from the target's HP.
                    floatDamage = floatDamage / 2;

                    //현재 hp=현재hp - 공격데미지(플레이어공격력*몹방어감쇠)
                    ScrtEnemyShield.floatHP = ScrtEnemyShield.floatHP - floatDamage;

                    //몹Hp바를 몹HP에 반영
                    Slider EnemyHpBar = GameObject.Find("preCreatureStatEnemy" + coll.name.Replace("preEnemy", string.Empty)).transform.Find("PlayerHp").GetComponent<Slider>();

                    // The bar is found by removing "preEnemy" from the collider's name, so an
                    // enemy named preEnemy3 maps to preCreatureStatEnemy3 and its PlayerHp child.
                    if (EnemyHpBar != null)
                    {
                        EnemyHpBar.value = ScrtEnemyShield.floatHP;
                    }

                }
                else if (SceneManager.GetActiveScene().name == "scStageBattle")
                {
                    // Same defense formula and HP bar lookup as the scBattleFight branch, applied
                    // to scrStageEnemy.
                    scrStageEnemy ScrtEnemyShield = coll.GetComponent<scrStageEnemy>();

                    //몹의 방어력(Def)이 0보다 양수일때
                    if (ScrtEnemyShield.floatDef >= 0)
                    {
                        floatDamage = floatDamage * 100 / (100 + ScrtEnemyShield.floatDef);
                    }
                    else
                    {
                        floatDamage = floatDamage * (2-100 / (100 - ScrtEnemyShield.floatDef));
                    }

                    floatDamage = floatDamage / 2;

                    //현재 hp=현재hp - 공격데미지(플레이어공격력*몹방어감쇠)
                    ScrtEnemyShield.floatHP = ScrtEnemyShield.floatHP - floatDamage;

                    //몹Hp바를 몹HP에 반영
                    Slider EnemyHpBar = GameObject.Find("preCreatureStatEnemy" + coll.name.Replace("preEnemy", string.Empty)).transform.Find("PlayerHp").GetComponent<Slider>();

                    if (EnemyHpBar != null)
                    {
                        EnemyHpBar.value = ScrtEnemyShield.floatHP;
                    }
                }               

                //몹 머리위에 데미지 출력(계산된 데미지값 반영위해 최하단 위치함수 선언)
                CreatDamageText(coll);
            }
        }

        else if (tag == "EnemyAttack" && !coll.isTrigger) //"EnemyAttack" 태그가 붙은 총알이면 어떤 적이든 "Player" 태
                                                        //그가 붙은 오브젝트와 충돌하면 총알 파괴
        {
            if (coll.gameObject.tag == "Player")
            {
                Destroy(gameObject);

                //플레이어에 공격대미지(산출방식==임의 계산):공격력*플레이어방어감쇠
                if (SceneManager.GetActiveScene().name == "scBattleFight")
                {

                    // Enemy bullets use the same formula against the player's Def, then update a
                    // bar named from the player's object name with "prePlayer" removed.
                    scrFightPlayer ScrtPlayerShield = coll.GetComponent<scrFightPlayer>();

                    //플레이어의 방어력(Def)이 0보다 양수일때
                    if (ScrtPlayerShield.floatDef >= 0)
                    {
                        floatDamage = floatDamage * 100 / (100 + ScrtPlayerShield.floatDef);
                    }
                    else
                    {
                        floatDamage = floatDamage * (2-100 / (100 - ScrtPlayerShield.floatDef));
                    }

                    floatDamage = floatDamage / 2;

                    //현재 hp=현재hp - 공격데미지(몹공격력*플레이어방어감쇠)
                    ScrtPlayerShield.floatHP = ScrtPlayerShield.floatHP - floatDamage;

                    Slider PlayerHpBar = GameObject.Find("preCreatureStatPlayer" + coll.name.Replace("prePlayer", string.Empty)).transform.Find("PlayerHp").GetComponent<Slider>();

                    PlayerHpBar.value = ScrtPlayerShield.floatHP;

                    if (PlayerHpBar != null)
                    {
                        PlayerHpBar.value = ScrtPlayerShield.floatHP;
                    }
                }
                else if (SceneManager.GetActiveScene().name == "scStageBattle")
                {
                    scrStagePlayer ScrtPlayerShield = coll.GetComponent<scrStagePlayer>();

                    //플레이어의 방어력(Def)이 0보다 양수일때
                    if (ScrtPlayerShield.floatDef >= 0)
                    {
                        floatDamage = floatDamage * 100 / (100 + ScrtPlayerShield.floatDef);
                    }
                    else
                    {
                        floatDamage = floatDamage * (2-100 / (100 - ScrtPlayerShield.floatDef));
                    }

                    floatDamage = floatDamage / 2;

                    //현재 hp=현재hp - 공격데미지(몹공격력*플레이어방어감쇠)
                    ScrtPlayerShield.floatHP = ScrtPlayerShield.floatHP - floatDamage;


                    Slider PlayerHpBar = GameObject.Find("preCreatureStatPlayer" + coll.name.Replace("prePlayer", string.Empty)).transform.Find("PlayerHp").GetComponent<Slider>();

                    PlayerHpBar.value = ScrtPlayerShield.floatHP;

                    if (PlayerHpBar != null)
                    {
                        PlayerHpBar.value = ScrtPlayerShield.floatHP;
                    }
                }

                // Called after the scene branches so the text shows the already reduced
                // floatDamage. In any other scene no HP changes and the raw value is shown.
                CreatDamageText(coll);
            }
        }

        else if (tag == "PlayerAttack" && coll.isTrigger) //"PlayerAttack" 태그가 붙은 총알이 "EnemyShield" 태그가 붙은
                                                        //오브젝트와 충돌하면 총알 파괴
        {
            // Shield hits skip the defense formula and the halving, and create no damage text.
            if (coll.gameObject.tag == "EnemyShield")
            {
                //충돌한 총알을 Destroy
                Destroy(gameObject);
                scrShield ScrtEnemyShield = coll.GetComponent<scrShield>();

                ScrtEnemyShield.floatHp = ScrtEnemyShield.floatHp - floatDamage;

                // A shield at exactly 0 HP is removed as well.
                if (ScrtEnemyShield.floatHp <= 0)
                {
                    Destroy(coll.gameObject);
                }


            }
        }
        else if (tag == "EnemyAttack" && coll.isTrigger) //"EnemyAttack" 태그가 붙은 총알이 "PlayerShield" 태그가 붙은
                                                        //오브젝트와 충돌하면 총알 파괴
        {
            if (coll.gameObject.tag == "PlayerShield")
            {
                //충돌한 총알을 Destroy
                Destroy(gameObject);
                scrShield ScrtPlayerShield = coll.GetComponent<scrShield>();

                ScrtPlayerShield.floatHp = ScrtPlayerShield.floatHp - floatDamage;

                if (ScrtPlayerShield.floatHp <= 0)
                {
                    Destroy(coll.gameObject);
                }


            }
        }

    }



    //공격대미지 표시
    private void CreatDamageText(Collider2D coll)
    {
        // The target's world position is converted to screen pixels, and the text is parented to
        // the object named Canvas.
        GameObject clone = Instantiate(preDamegeText, Camera.main.WorldToScreenPoint(coll.transform.position),
        transform.rotation, GameObject.Find("Canvas").transform);
        Text text = clone.GetComponent<Text>();
        text.color = Color.black;
        // Math.Round rounds halves to even by default, so 12.5 displays as 12 and 13.5 as 14.
        text.text = Convert.ToString((Math.Round(floatDamage))); //floatDamage 는 float 형(실수)이기때문에 반올림해서 표시함.
    }

}
