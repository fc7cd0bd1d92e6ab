/*
 * Runs one player-side creature in the fight: it walks left, jumps when Space or the left mouse
 * button is pressed while on the floor, and stops to fight once it touches an Enemy collider.
 * Update only records the jump request; FixedUpdate runs Move, Jump and Attck until isFinish is
 * set. LateUpdate then swaps the animated sprite for the same-named one from this creature's own
 * sheet. Special skills change the live stat fields and start BuffSkill or HealSkill coroutines,
 * which share the isSpecialSkill flag with Attck.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml; // XML読み込み用
using System.Data; //DataTable型を使用するのに必要

public class scrFightPlayer: MonoBehaviour
{
  /// <summary>
  /// Impulse given to Rigidbody2D.AddForce per jump; the resulting speed change is this divided by
  /// the body's mass.
  /// </summary>
  public Vector2 jumpVelocity;  //ジャンプ速度を格納
  public float floatSpeed;　     //移動速度
  public float floatHP;　     //体力
  public float floatAtk;       //攻撃力
  public float floatDef;       //防御力
  /// <summary>
  /// One value drives the special-skill chance, skill damage, the skill cooldown rate, the heal
  /// bonus and the buff-duration bonus.
  /// </summary>
  public float floatint;       //魔法力
  /// <summary>
  /// floatAtkCool is reset to this after each attack, so a larger value means a longer wait between
  /// attacks.
  /// </summary>
  public float floatAdjAtk;   //1秒間に出す攻撃の数
  /// <summary>
  /// floatSkillCool is reset to this after each skill shot, so a larger value means a longer wait
  /// between skill shots.
  /// </summary>
  public float floatAdjSkill; //1秒間に出すスキルの数
  public string strCreType01;                          //クリーチャータイプ
  private bool isCollision_box = false;             //床に接触中かどうか
  private bool isJump          = false;             //ジャンプするときにフラグ立てる
  public bool isFinish;                          //ゴールにたどり着いた判定フラグ
  /// <summary>
  /// Turned on by OnTriggerEnter2D on contact with an Enemy collider; Attck does nothing until
  /// then.
  /// </summary>
  public bool isAttack;
  private float floatAtkCool;
  private float floatSkillCool;
  /// <summary>
  /// Set while a BuffSkill or HealSkill coroutine runs, and it blocks new special-skill rolls in
  /// Attck.
  /// </summary>
  private bool isSpecialSkill;

  private clsUtill         _clsUtill = new clsUtill();
  /// <summary>
  /// Base stats and sprite-sheet index; buffs are computed from these base values so BuffSkill can
  /// subtract exactly what was added.
  /// </summary>
  public  DataRow drInfo;          //クリーチャー情報
  public GameObject    preAttack;                //fightエフェクト
  public GameObject    preSkill;                 //スキルエフェクト
  /// <summary>
  /// Starts true, so Move keeps the creature still until isStop becomes false.
  /// </summary>
  public  Boolean isStop = true;
  private float floatFlip = 1f;

  void Awake()
  {
    QualitySettings.vSyncCount = 0;          // Set vSyncCount to 0 so that using .NET 4.6 API Compatibility Level's Async/Await will run under the same SynchronizationContext as other game logic.
      Application.targetFrameRate = 60;        // Set a common and used Target Frame Rate for better performance in mobiles.
  }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    // GetKeyDown and GetMouseButtonDown are true only in the frame of the press, so holding does
    // not repeat jumps. Reading them in Update keeps a press from being missed between physics
    // steps.
    if((Input.GetKeyDown(KeyCode.Space)) || (Input.GetMouseButtonDown(0)))
      {
        // Presses while off the floor are ignored, so there are no mid-air jumps.
        if(isCollision_box == true)
        {
          isJump = true;

        }
      }
    }

  private void FixedUpdate()
  {
    // While isFinish is true the creature neither moves, jumps nor attacks.
    if(!isFinish) //ゴールにたどり着いたかどうか
    {
      // Inside FixedUpdate Time.deltaTime equals the fixed timestep, so the rates in Move and
      // Attck do not depend on frame rate.
      Move();
      Jump();
      Attck();
    }
  }

  // LateUpdate is called every frame, if the Behaviour is enabled.
  void LateUpdate()
  {
    SpriteRenderer spriteren = GetComponent<SpriteRenderer>();
    Animator animator = GetComponent<Animator>();
    // LateUpdate runs after the Animator has picked this frame's sprite. That frame is then
    // remapped by name to the sheet at "Image/Creature/" plus CREATUREIMGINDEX, so one animation
    // can show any creature whose sheet uses the same sprite names. The sheet is loaded again
    // every frame.
    if(!string.IsNullOrEmpty(drInfo["CREATUREIMGINDEX"].ToString()) && spriteren)
    {
      Sprite[] sprites = Resources.LoadAll<Sprite>("Image/Creature/" + drInfo["CREATUREIMGINDEX"].ToString());
      if (sprites != null)
      {
        // If no sprite in the sheet has the current sprite's name, Array.Find returns null and the
        // renderer is left with no sprite.
        spriteren.sprite = Array.Find<Sprite>(sprites, item => item.name == spriteren.sprite.name);
      }
    }
  }

    /// <summary>
    /// Two countdowns run while isAttack is on: floatAtkCool for basic attacks and floatSkillCool
    /// for skill shots. Each fires at or below zero and is then reset.
    /// </summary>
    private void Attck()
    {
        Animator animator = GetComponent<Animator>();
        if (isAttack)
        {
            // The counter only drains in the else branch. Example: floatAdjAtk 10, floatSpeed 4
            // and floatAtk 6 drain 5 per second, so an attack comes about every 2 seconds.
            if (floatAtkCool <= 0)
            {
                floatAtkCool = floatAdjAtk;
                // Spawned 0.5 below centre and sent left, with floatAtk as damage and a colour
                // from the creature type.
                GameObject goPreAttack = Instantiate(preAttack, new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z), transform.rotation);
                goPreAttack.GetComponent<scrPreAttack>()._Vertor2Satr = Vector2.left;
                goPreAttack.GetComponent<scrPreAttack>().colorAttack  = _clsUtill.CreType01ToColor(strCreType01);
                goPreAttack.GetComponent<scrPreAttack>().floatDamage  = floatAtk;
                goPreAttack.tag = "PlayerAttack";
                animator.SetTrigger("Attack");
                animator.SetTrigger("Attack");
            }
            else
            {
                floatAtkCool -= (floatSpeed / 2 + floatAtk / 2) * Time.deltaTime;
            }

            // The skill counter drains at (floatSpeed + floatint) / 2 per second. Example:
            // floatAdjSkill 30, speed 4 and floatint 56 give about one skill shot per second.
            if (floatSkillCool <= 0)
            {
                floatSkillCool = floatAdjSkill;

                if(!isSpecialSkill)
                {
                    // skillRandomNum is 1 to 4999, so a special skill rolls with chance floatint / 4999.
                    // floatint 50 gives about 1%; 4999 or more always fires, and 0 or less never
                    // does.
                    int skillRandomNum = UnityEngine.Random.Range(1, 5000);
                    if (skillRandomNum <= floatint)
                    {                   //特殊スキル発動
                        // Several skills may be joined by '|', and all of them apply from one
                        // successful roll; unknown names do nothing.
                        string[] skillSplit = drInfo["SKILLTYPE"].ToString().Split('|');

                        for (int iii = 0; (iii < skillSplit.Length); iii++)
                        {
                            // The status panel is found by name. Example: "prePlayer2" looks up
                            // "preCreatureStatPlayer2".
                            GameObject goCreatureStat = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", string.Empty));
                            switch (skillSplit[iii])
                            {
                                case "HEAL":       //体力回復
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgHeal").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/Heal"));
                                    // Total heal is max HP × SKILLCONST + floatint × 0.04.
                                    // Example: HP 200, SKILLCONST 0.3 and floatint 100 give 64.
                                    StartCoroutine("HealSkill", float.Parse(drInfo["HP"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()) + floatint * 0.04f);
                                    break;
                                case "BATK":       //攻撃UP
                                    // The bonus is base ATK × SKILLCONST, which BuffSkill later
                                    // subtracts.
                                    floatAtk += float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffAtk").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffAtk"));
                                    StartCoroutine("BuffSkill", skillSplit[iii]);
                                    break;
                                case "BDEF":       //防御UP
                                    floatDef += float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    // The player's defence buff enlarges both axes by 5, and
                                    // BuffSkill shrinks them by the same amount afterwards.
                                    transform.localScale = new Vector2(transform.localScale.x + 5f, transform.localScale.y + 5f);
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffDef").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffDef"));
                                    StartCoroutine("BuffSkill", skillSplit[iii]);
                                    break;
                                case "BSPD":       //速度UP
                                    floatSpeed += float.Parse(drInfo["SPD"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffSpd").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffSpd"));
                                    StartCoroutine("BuffSkill", skillSplit[iii]);
                                    break;
                                case "BINT":       //魔力UP
                                    floatint += float.Parse(drInfo["INT"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffInt").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffInt"));
                                    StartCoroutine("BuffSkill", skillSplit[iii]);
                                    break;
                                case "DATK":
                                    // DATK adds an extra shot 1 unit below the regular one that
                                    // follows the switch.
                                    GameObject goPreSkill = Instantiate(preSkill, new Vector3(transform.position.x, transform.position.y - 1, transform.position.z), transform.rotation);
                                    // The sprite path is built from the creature type: a type of X
                                    // loads "Image/BattleObject/XSkill".
                                    Sprite spriteSkillImg = (Sprite)Resources.Load("Image/BattleObject/" + strCreType01 + "Skill", typeof(Sprite));
                                    goPreSkill.GetComponent<scrPreSkill>()._Vertor2Satr = Vector2.left;
                                    goPreSkill.GetComponent<scrPreSkill>().floatDamage = floatint;
                                    goPreSkill.GetComponent<scrPreSkill>().strType = drInfo["CRETYPE01"].ToString();
                                    goPreSkill.GetComponent<SpriteRenderer>().sprite = spriteSkillImg;
                                    goPreSkill.tag = "PlayerAttack";
                                    // Dividing 1.3 by the sprite size makes the shot about 1.3
                                    // units across regardless of sprite size.
                                    goPreSkill.transform.localScale = new UnityEngine.Vector3(1.3f / spriteSkillImg.bounds.size.x, 1.3f / spriteSkillImg.bounds.size.y, 1f);
                                    goPreSkill.GetComponent<BoxCollider2D>().size = spriteSkillImg.bounds.size;
                                    break;
                                case "SHIELD":
                                    // Parented to this creature, so the shield follows it.
                                    GameObject goShield = Instantiate((GameObject)Resources.Load("Prefabs/preShield"), new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation,transform);
                                    goShield.transform.localScale = new Vector2(2f / goShield.GetComponent<SpriteRenderer>().bounds.size.x, 2f / goShield.GetComponent<SpriteRenderer>().bounds.size.y);

                                    goShield.AddComponent<PolygonCollider2D>();
                                    goShield.GetComponent<PolygonCollider2D>().isTrigger = true;
                                    goShield.tag = "PlayerShield";
                                    // Player shields use layer 10 and tag PlayerShield, separate
                                    // from the enemy side's layer 11.
                                    goShield.layer = 10;

                                    // The shield gets half of max HP, and goTraceObject links it
                                    // back to this creature.
                                    goShield.GetComponent<scrShield>().floatHp = float.Parse(drInfo["HP"].ToString()) * 0.5f;
                                    goShield.GetComponent<scrShield>().goTraceObject = gameObject;
                                  break;
                            }
                        }
                    }
                }

                // Fires on every skill cooldown expiry, whether or not a special skill rolled.
                GameObject rank1PreSkill = Instantiate(preSkill, new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation);
                Sprite spriteSkillImg2 = (Sprite)Resources.Load("Image/BattleObject/" + strCreType01 + "Skill", typeof(Sprite));
                rank1PreSkill.GetComponent<scrPreSkill>()._Vertor2Satr = Vector2.left;
                rank1PreSkill.GetComponent<scrPreSkill>().floatDamage = floatint;
                rank1PreSkill.GetComponent<scrPreSkill>().strType = drInfo["CRETYPE01"].ToString();
                rank1PreSkill.GetComponent<SpriteRenderer>().sprite =  spriteSkillImg2;
                rank1PreSkill.tag = "PlayerAttack";
                rank1PreSkill.transform.localScale = new UnityEngine.Vector3(1.3f / spriteSkillImg2.bounds.size.x, 1.3f / spriteSkillImg2.bounds.size.y,1f);
                rank1PreSkill.GetComponent<BoxCollider2D>().size = spriteSkillImg2.bounds.size;
                animator.SetTrigger("Attack");
            }
            else
            {
                floatSkillCool -= (floatSpeed / 2 + floatint / 2) * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Sets isSpecialSkill and waits SKILLTIME + floatint × 0.0005 seconds (SKILLTIME 5 with
    /// floatint 1000 gives 5.5 s). It then subtracts the drInfo-based bonus and clears the buff
    /// icon.
    /// </summary>
    private IEnumerator BuffSkill(string strSKILLTYPE)
    {
        isSpecialSkill = true;
        yield return new WaitForSeconds(float.Parse(drInfo["SKILLTIME"].ToString()) + floatint * 0.0005f);
        GameObject goCreatureStat = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", string.Empty));
        switch (strSKILLTYPE)
        {
            case "BATK":       //攻撃UP
                floatAtk -= float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffAtk").GetComponent<RawImage>(), null);
                break;
            case "BDEF":       //防御UP
                floatDef -= float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                // Undoes the growth applied when BDEF started.
                transform.localScale = new Vector2(transform.localScale.x - 5f, transform.localScale.y - 5f);
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffDef").GetComponent<RawImage>(), null);
                break;
            case "BSPD":       //速度UP
                floatSpeed -= float.Parse(drInfo["SPD"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffSpd").GetComponent<RawImage>(), null);
                break;
            case "BINT":       //魔力UP
                floatint -= float.Parse(drInfo["INT"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffInt").GetComponent<RawImage>(), null);
                break;
        }
        isSpecialSkill = false;
    }

    /// <summary>
    /// Pays the heal out in five steps of a fifth each, 0.2 seconds apart, and refreshes the HP
    /// slider every step.
    /// </summary>
    private IEnumerator HealSkill(float floatHeal)
    {
        isSpecialSkill = true;
        GameObject goCreatureState = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", string.Empty));
        float floatHealSec = floatHeal / 5;
        // Stopping below half a step absorbs float rounding. Example: 64 gives steps of 12.8, paid
        // five times. A zero or negative amount skips the loop.
        while (floatHeal > floatHealSec / 2)
        {
            // HP is capped at the base HP in drInfo.
            if (floatHP + floatHealSec > float.Parse(drInfo["HP"].ToString()))
            {
                floatHP = float.Parse(drInfo["HP"].ToString());
            }
            else
            {
                floatHP += floatHealSec;
            }
            goCreatureState.transform.Find("PlayerHp").GetComponent<Slider>().value = floatHP;
            floatHeal -= floatHealSec;
            yield return new WaitForSeconds(0.2f);
        }
        _clsUtill.SetStatusImage(goCreatureState.transform.Find("imgHeal").GetComponent<RawImage>(), null);
        isSpecialSkill = false;
    }

    /// <summary>
    /// Walks left while isStop is false; Walk mirrors whether it is moving.
    /// </summary>
    private void Move()
  {
    Animator animator = GetComponent<Animator>();
    if(isStop == false)
    {
      if(floatHP <= 0)
      {
        // Example: floatSpeed 200 moves 2 units per second, or 1 unit per second once HP is at or
        // below zero.
        transform.position += Vector3.left * floatSpeed/100 * Time.deltaTime / 2;
      }
      else
      {
        transform.position += Vector3.left * floatSpeed/100 * Time.deltaTime;
      }
        animator.SetBool("Walk",true);
    }
    else
    {
      animator.SetBool("Walk",false);
    }
  }

  private void Jump()
  {
    if(isJump)
    {
      // The Animator is fetched only when a jump actually happens.
      Animator animator = GetComponent<Animator>(); //アニメーション状態を変更するために、コンポーネント状態を取得しておく
      animator.SetBool("Walk",true);
      transform.GetComponent<Rigidbody2D>().AddForce(jumpVelocity,ForceMode2D.Impulse);
      // Clearing the flag makes one press give exactly one impulse.
      isJump = false;
      animator.SetBool("Walk",false);
    }
  }


    void OnCollisionEnter2D(Collision2D coll)
  {

    if(coll.transform.tag == "Floor" )
    {
      isCollision_box = true;
    }
  }

  /// <summary>
  /// Re-asserting grounding each contact step restores the flag if Exit cleared it while another
  /// floor piece is still touched.
  /// </summary>
  void OnCollisionStay2D(Collision2D coll)
  {
    if(coll.transform.tag == "Floor" )
    {
      isCollision_box = true;

    }
  }

  void OnCollisionExit2D(Collision2D coll)
  {
    if(coll.transform.tag == "Floor" )
    {
      isCollision_box = false;

    }
  }

  /// <summary>
  /// A non-trigger collider on an Enemy object stops walking and starts Attck; triggers such as
  /// shields are skipped.
  /// </summary>
  void OnTriggerEnter2D(Collider2D coll)
  {
    if((coll.gameObject.tag == "Enemy") && (!coll.isTrigger))
    {
      isStop = true;
      isAttack = true;
    }
  }

  void OnTriggerExit2D(Collider2D coll)
  {
    if((coll.gameObject.tag == "Enemy") && (!coll.isTrigger))
    {
    }
  }

}
