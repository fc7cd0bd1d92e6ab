/*
 * A projectile that flies in a fixed direction, removes itself after three seconds and, on
 * contact, damages the opposing side's creature or shield. Start sets the speed and schedules the
 * self-destruct, and Update moves the object each frame. OnTriggerEnter2D picks a branch from the
 * projectile's own tag and whether the other collider is a trigger, then from the active scene
 * picks which creature component to read. For creatures, floatDamage is reduced by defense and
 * multiplied by the type rate from clsUtill, then subtracted from HP; the HP bar and a floating
 * text are updated. floatDamage is overwritten in place, so the text shows the final value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// speed is set to 20 in Start, so a speed assigned before Start is replaced; direction, damage,
/// type and tag are not set here and keep whatever the spawner gives them.
/// </summary>
public class scrPreSkill : MonoBehaviour
{
    /// <summary>
    /// DMG 수치
    /// </summary>
    public float floatDamage;
    /// <summary>
    /// 스킬 속도
    /// </summary>
    public float speed;
    /// <summary>
    /// 데미지 텍스트
    /// </summary>
    public GameObject preDamegeText;
    /// <summary>
    /// 클래스시스템
    /// </summary>
    clsUtill _clsUtill = new clsUtill();

    /// <summary>
    /// 방향
    /// </summary>
    public Vector2 _Vertor2Satr = Vector2.zero;

    /// <summary>
    /// 타입
    /// </summary>
    public string strType = "NOMAL";

    void Awake()
    {
        // These are global settings, reapplied on every spawn; vSync must be off for
        // targetFrameRate to take effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
    }
    void Start()
    {
        //초기화
        speed = 20;

        //코루틴 호출
        StartCoroutine("DestroyObject");
    }

    /// <summary>
    /// Started by its string name in Start, so renaming this method makes that call fail at runtime
    /// instead of at compile time.
    /// </summary>
    IEnumerator DestroyObject()
    {
        //현재 시간 기준으로 3초 뒤
        yield return new WaitForSeconds(3);

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Translate works in local space and the vector is not normalized: a unit direction moves 20
    /// units per second, about 60 units before the 3-second destroy; the default zero vector never
    /// moves.
    /// </summary>
    void Update()
    {
        //포지션 3초동안 이동
        this.transform.Translate(_Vertor2Satr * speed * Time.deltaTime);
    }

    /// <summary>
    /// Non-trigger colliders are creature bodies and trigger colliders are shields; any other tag
    /// combination does nothing and the projectile keeps flying.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (this.tag == "PlayerAttack" && !coll.isTrigger)
        {
            if (coll.gameObject.tag == "Enemy")
            {
                // Destroy takes effect at the end of the frame, so the rest of this handler still
                // runs and can read floatDamage.
                Destroy(this.gameObject);

                //COUTERRATE
                float floatCOUTERRATEVALUE = 1;

                // In any other scene no HP changes, yet the damage text is still shown with rate 1
                // and the unreduced damage.
                if (SceneManager.GetActiveScene().name == "scBattleFight")
                {
                    //전투씬
                    scrFightEnemy _scrFightEnemy = coll.GetComponent<scrFightEnemy>();

                    //hp 계산
                    if (_scrFightEnemy.floatDef >= 0)
                    {
                        // Non-negative defense gives diminishing reduction: damage 100 against
                        // defense 25 becomes 100*100/125 = 80.
                        this.floatDamage = (this.floatDamage * 100) / (100 + _scrFightEnemy.floatDef);
                    }
                    else
                    {
                        // Negative defense raises damage toward but never reaching double: defense
                        // -100 gives 100*(2 - 100/200) = 150.
                        this.floatDamage = this.floatDamage * (2 - (100 / (100 - _scrFightEnemy.floatDef)));
                    }

                    //상성률 계산식
                    floatCOUTERRATEVALUE = this._clsUtill.CalcTypeCountDamage(_scrFightEnemy.drInfo["CRETYPE01"].ToString(), this.strType);

                    //상성률로 최종 데미지 계산
                    this.floatDamage = this.floatDamage * floatCOUTERRATEVALUE;

                    //hp 계산
                    _scrFightEnemy.floatHP = _scrFightEnemy.floatHP - this.floatDamage;

                    //hpbar
                    Slider hpBar = GameObject.Find("preCreatureStatEnemy" + coll.name.Replace("preEnemy", string.Empty)).transform.Find("PlayerHp").GetComponent<Slider>();

                    // The bar is found by name: a collider named "preEnemy1" maps to the object
                    // "preCreatureStatEnemy1" and its child "PlayerHp".
                    if (hpBar != null)
                    {
                        // HP is written as-is, not as a fraction, and the slider clamps it to its
                        // own range, so a negative HP shows as the minimum.
                        hpBar.value = _scrFightEnemy.floatHP;
                    }

                }
                else if (SceneManager.GetActiveScene().name == "scStageBattle")
                {
                    //일반씬
                    scrStageEnemy _scrStageEnemy = coll.GetComponent<scrStageEnemy>();

                    //hp 계산
                    if (_scrStageEnemy.floatDef >= 0)
                    {
                        // Same defense formula as the fight scene, applied to the stage enemy
                        // component.
                        this.floatDamage = (this.floatDamage * 100) / (100 + _scrStageEnemy.floatDef);
                    }
                    else
                    {
                        this.floatDamage = this.floatDamage * (2 - (100 / (100 - _scrStageEnemy.floatDef)));
                    }

                    //상성률 계산식
                    floatCOUTERRATEVALUE = _clsUtill.CalcTypeCountDamage(_scrStageEnemy.drInfo["CRETYPE01"].ToString(), this.strType);

                    //상성률로 최종 데미지 계산
                    this.floatDamage = this.floatDamage * floatCOUTERRATEVALUE;

                    //hp 계산
                    _scrStageEnemy.floatHP = _scrStageEnemy.floatHP - floatDamage;

                    //hpbar
                    Slider hpBar = GameObject.Find("preCreatureStatEnemy" + coll.name.Replace("preEnemy", string.Empty)).transform.Find("PlayerHp").GetComponent<Slider>();

                    if (hpBar != null)
                    {
                        hpBar.value = _scrStageEnemy.floatHP;
                    }
                }

                //데미지 텍스트 표시
                CreatDamageText(floatCOUTERRATEVALUE, coll);
            }
        }
        else if (this.tag == "EnemyAttack" && !coll.isTrigger)
        {
            // Mirror of the player-attack branch, hitting Player-tagged bodies and using the
            // player components.
            if (coll.gameObject.tag == "Player")
            {
                Destroy(this.gameObject);

                //COUTERRATE
                float floatCOUTERRATEVALUE = 1;

                if (SceneManager.GetActiveScene().name == "scBattleFight")
                {
                    //전투씬
                    scrFightPlayer _scrFightPlayer = coll.GetComponent<scrFightPlayer>();

                    //hp 계산
                    if (_scrFightPlayer.floatDef >= 0)
                    {
                        this.floatDamage = (this.floatDamage * 100) / (100 + _scrFightPlayer.floatDef);
                    }
                    else
                    {
                        this.floatDamage = this.floatDamage * (2 - (100 / (100 - _scrFightPlayer.floatDef)));
                    }

                    //상성률 계산식
                    floatCOUTERRATEVALUE = this._clsUtill.CalcTypeCountDamage(_scrFightPlayer.drInfo["CRETYPE01"].ToString(), this.strType);

                    //상성률로 최종 데미지 계산
                    this.floatDamage = this.floatDamage * floatCOUTERRATEVALUE;

                    //hp 계산
                    _scrFightPlayer.floatHP = _scrFightPlayer.floatHP - this.floatDamage;

                    //hpbar
                    Slider hpBar = GameObject.Find("preCreatureStatPlayer" + coll.name.Replace("prePlayer", string.Empty)).transform.Find("PlayerHp").GetComponent<Slider>();

                    // A collider named "prePlayer2" maps to the bar under
                    // "preCreatureStatPlayer2".
                    if (hpBar != null)
                    {
                        hpBar.value = _scrFightPlayer.floatHP;
                    }
                }
                else if (SceneManager.GetActiveScene().name == "scStageBattle")
                {
                    //일반씬
                    scrStagePlayer _scrStagePlayer = coll.GetComponent<scrStagePlayer>();

                    //hp 계산
                    if (_scrStagePlayer.floatDef >= 0)
                    {
                        this.floatDamage = (this.floatDamage * 100) / (100 + _scrStagePlayer.floatDef);
                    }
                    else
                    {
                        this.floatDamage = this.floatDamage * (2 - (100 / (100 - _scrStagePlayer.floatDef)));
                    }

                    //상성률 계산식
                    floatCOUTERRATEVALUE = _clsUtill.CalcTypeCountDamage(_scrStagePlayer.drInfo["CRETYPE01"].ToString(), this.strType);

                    //상성률로 최종 데미지 계산
                    this.floatDamage = this.floatDamage * floatCOUTERRATEVALUE;

                    //hp 계산
                    _scrStagePlayer.floatHP = _scrStagePlayer.floatHP - floatDamage;

                    //hpbar
                    Slider hpBar = GameObject.Find("preCreatureStatPlayer" + coll.name.Replace("prePlayer", string.Empty)).transform.Find("PlayerHp").GetComponent<Slider>();

                    if (hpBar != null)
                    {
                        hpBar.value = _scrStagePlayer.floatHP;
                    }
                }

                //데미지 텍스트 표시
                CreatDamageText(floatCOUTERRATEVALUE, coll);

            }
        }
        else if (this.tag == "PlayerAttack" && coll.isTrigger)
        {
            // Shields take the raw floatDamage, with no defense or type rate, and no damage text
            // is shown.
            if (coll.gameObject.tag == "EnemyShield")
            {
                Destroy(this.gameObject);

                //보호막 
                scrShield _scrShield = coll.GetComponent<scrShield>();

                //보호막 값감소
                _scrShield.floatHp = _scrShield.floatHp - this.floatDamage;

                // Damage beyond the shield's remaining HP is not carried over to the creature
                // behind it.
                if (_scrShield.floatHp <= 0)
                {
                    //보호막 삭제
                    Destroy(coll.gameObject);
                }

            }
        }
        else if (this.tag == "EnemyAttack" && coll.isTrigger)
        {
            // Mirror of the enemy-shield branch for enemy projectiles hitting player shields.
            if (coll.gameObject.tag == "PlayerShield")
            {
                Destroy(this.gameObject);

                //보호막 
                scrShield _scrShield = coll.GetComponent<scrShield>();

                //보호막 값감소
                _scrShield.floatHp = _scrShield.floatHp - this.floatDamage;

                if (_scrShield.floatHp <= 0)
                {
                    //보호막 삭제
                    Destroy(coll.gameObject);
                }

            }
        }
    }

    /// <summary>
    /// 데미지 텍스트 표시
    /// </summary>
    /// <param name="floatCOUTERRATEVALUE">상성률 값</param>
    /// <param name="coll">공격당한 오브젝트</param>
    private void CreatDamageText(float floatCOUTERRATEVALUE, Collider2D coll)
    {
        string strDmgView = string.Empty;
        Color colColor = Color.black;
        // The base font size comes from the prefab, so the +5 below is relative to it.
        int intFontSize = preDamegeText.GetComponent<Text>().fontSize;

        //상성률 값 설정
        if (floatCOUTERRATEVALUE < 0.5)
        {
            // Rate bands: below 0.5, 0.5 up to 1, 1 up to 2, and 2 or more; a rate of 1.5 gives a
            // black label. Math.Round rounds halves to even, so 2.5 shows as 2. A NaN rate matches
            // no band and leaves empty black text.
            strDmgView = "미미\r\n" + Convert.ToString(Math.Round(floatDamage));
            colColor = Color.grey;
        }
        else if (floatCOUTERRATEVALUE < 1)
        {
            strDmgView = "반감\r\n" + Convert.ToString(Math.Round(floatDamage));
            colColor = Color.grey;
        }
        else if (floatCOUTERRATEVALUE < 2.0)
        {
            strDmgView = "무상성\r\n" + Convert.ToString(Math.Round(floatDamage));
            colColor = Color.black;
        }
        else if (floatCOUTERRATEVALUE >= 2.0)
        {
            strDmgView = "발군\r\n" + Convert.ToString(Math.Round(floatDamage));
            colColor = Color.red;
            // Only the top band enlarges the text.
            intFontSize = intFontSize + 5;
        }

        //초기화
        GameObject preDamageView = Instantiate(this.preDamegeText, Camera.main.WorldToScreenPoint(coll.transform.position), this.transform.rotation, GameObject.Find("Canvas").transform);

        // These settings go on the spawned copy, which sits at the hit object's screen position
        // under the object named Canvas; the prefab itself is not changed.
        preDamageView.GetComponent<Text>().color = colColor;
        preDamageView.GetComponent<Text>().text = strDmgView;
        preDamageView.GetComponent<Text>().fontSize = intFontSize;
    }
}
