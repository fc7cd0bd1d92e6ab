/*
 * Runs one enemy-side creature in the fight: it walks right, hops at random while on the floor,
 * and stops to fight once it touches a Player collider. Update only rolls for a jump. FixedUpdate
 * then runs Move, Jump and Attck in that order until isFinish is set by touching a Finish object.
 * Stats come from the public fields and from the drInfo row, whose columns are read as text and
 * parsed with float.Parse. Special skills change the live stat fields and start BuffSkill or
 * HealSkill coroutines, which undo or pay out the effect later and share the isSpecialSkill flag
 * with Attck.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml; // XML読み込み用
using System.Data; //DataTable型を使用するのに必要

public class scrFightEnemy : MonoBehaviour {
  
  /// <summary>
  /// Impulse passed to Rigidbody2D.AddForce on each jump, so the change in speed it gives is this
  /// value divided by the body's mass.
  /// </summary>
  public Vector2 jumpVelocity;  //ジャンプ速度を格納
  /// <summary>
  /// Walk speed is floatSpeed/100 units per second, and the value also speeds up both cooldowns in
  /// Attck.
  /// </summary>
  public float floatSpeed;　     //移動速度
  public float floatAtk;       //攻撃力
  public float floatDef;       //防御力
  /// <summary>
  /// One value drives the jump chance, the special-skill chance, skill damage, the skill cooldown
  /// rate, the heal bonus and the buff-duration bonus, so changing it shifts all of them.
  /// </summary>
  public float floatint;       //魔法力
  /// <summary>
  /// Attck resets floatAtkCool to this after each attack, so a larger value means a longer wait
  /// between attacks.
  /// </summary>
  public float floatAdjAtk;   //1秒間に出す攻撃の数
  /// <summary>
  /// Attck resets floatSkillCool to this after each skill shot, so a larger value means a longer
  /// wait between skill shots.
  /// </summary>
  public float floatAdjSkill; //1秒間に出すスキルの数
  public GameObject    preAttack;                //fightエフェクト
  public GameObject    preSkill;                 //スキルエフェクト
  public string strCreType01;                          //クリーチャータイプ
  /// <summary>
  /// Set by the floor contact callbacks; Update rolls for a jump only while this is true.
  /// </summary>
  private bool isCollision_box = false;             //床に接触中かどうか
  /// <summary>
  /// Request flag that Update sets and Jump clears in the next FixedUpdate.
  /// </summary>
  private bool isJump          = false;             //ジャンプするときにフラグ立てる
  public float floatHP;                          //体力
  public bool isFinish;                          //ゴールにたどり着いた判定フラグ
  /// <summary>
  /// Turned on by OnTriggerEnter2D when a Player collider is touched; until then Attck does
  /// nothing.
  /// </summary>
  public bool isAttack;
  private float floatAtkCool;
  private float floatSkillCool;
  /// <summary>
  /// Set while a BuffSkill or HealSkill coroutine runs; Attck skips the special-skill roll while it
  /// is set, but the regular skill shot still fires.
  /// </summary>
  private bool isSpecialSkill;

  /// <summary>
  /// Starts true, so Move keeps the creature still with Walk off until isStop becomes false.
  /// </summary>
  public bool  isStop = true;

  private clsUtill _clsUtill = new clsUtill();
  /// <summary>
  /// Base stats; buff amounts are computed from these base values, not the live fields, so
  /// BuffSkill can subtract exactly what Attck added.
  /// </summary>
  public DataRow drInfo;          //クリーチャー情報
  public DataRow drInfoSkill;     //クリーチャースキル情報

  /// <summary>
  /// Awake is called when the script instance is being loaded.
  /// </summary>
  void Awake()
  {
    QualitySettings.vSyncCount = 0;          // Set vSyncCount to 0 so that using .NET 4.6 API Compatibility Level's Async/Await will run under the same SynchronizationContext as other game logic.
      Application.targetFrameRate = 60;        // Set a common and used Target Frame Rate for better performance in mobiles.
  }

// Use this for initialization
  void Start () {
  }

  // Update is called once per frame
  void Update () {


    // The roll happens once per rendered frame and only on the floor, so there are no mid-air
    // jumps. The chance per second grows with frame rate, which Awake targets at 60.
    if(isCollision_box == true)               //床に接触中かどうか
    {
      // Runs every rendered frame while grounded. jumpRandomNum is 1 to 69999, so the jump chance per frame
      // is floatint / 69999; floatint 700 gives about 1%.
      int jumpRandomNum = UnityEngine.Random.Range(1,70000);
      if(jumpRandomNum <= floatint)
      {
        // The request waits for FixedUpdate, where physics forces are applied.
        isJump = true;

      }
    }
  }

  private void FixedUpdate()
  {
    // Reaching Finish halts movement, jumping and attacking, and nothing in this class clears
    // isFinish again.
    if(!isFinish) //ゴールにたどり着いたかどうか
    {
      // Inside FixedUpdate Time.deltaTime equals the fixed timestep, so the per-second rates in
      // Move and Attck do not depend on frame rate.
      Move();
      Jump();
      Attck();
    }
  }



    /// <summary>
    /// Runs two independent countdowns while isAttack is on: floatAtkCool for basic attacks and
    /// floatSkillCool for skill shots. Either fires once its counter is at or below zero, and is
    /// then reset.
    /// </summary>
    private void Attck()
    {
        Animator animator = GetComponent<Animator>();
        if (isAttack)
        {
            // The counter only drains in the else branch, so a shot fires on the first physics
            // step after it reaches zero. Example: floatAdjAtk 10, floatSpeed 4 and floatAtk 6
            // drain 5 per second, giving one attack about every 2 seconds.
            if (floatAtkCool <= 0)
            {
                floatAtkCool = floatAdjAtk;
                // Spawned 0.5 below the creature's centre and sent right, carrying floatAtk as
                // damage and a colour chosen from the creature type.
                GameObject goPreAttack   = Instantiate(preAttack, new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z), transform.rotation);
                goPreAttack.GetComponent<scrPreAttack>()._Vertor2Satr = Vector2.right;
                goPreAttack.GetComponent<scrPreAttack>().colorAttack  = _clsUtill.CreType01ToColor(strCreType01);
                goPreAttack.GetComponent<scrPreAttack>().floatDamage = floatAtk;
                goPreAttack.tag = "EnemyAttack";
                animator.SetTrigger("Attack");
            }
            else
            {
                floatAtkCool -= (floatSpeed / 2 + floatAtk / 2) * Time.deltaTime;
            }

            // The skill counter drains at (floatSpeed + floatint) / 2 per second. Example:
            // floatAdjSkill 30 with speed 4 and floatint 56 drains 30 per second, so about one
            // skill shot a second.
            if (floatSkillCool <= 0)
            {
                floatSkillCool = floatAdjSkill;

                if(!isSpecialSkill)
                {
                    // Integer Range excludes the top, so skillRandomNum is 1 to 4999 and a special skill
                    // rolls with chance floatint / 4999. Example: floatint 50 gives about 1%. At
                    // 4999 or more it always fires; at 0 or less it never does.
                    int skillRandomNum = UnityEngine.Random.Range(1, 5000);
                    if (skillRandomNum <= floatint)
                    {                   //特殊スキル発動
                        // SKILLTYPE can list several skills joined by '|', such as "BATK|HEAL".
                        // All of them apply from one successful roll, and a name matching no case
                        // does nothing.
                        string[] skillSplit = drInfo["SKILLTYPE"].ToString().Split( '|' );

                        for (int iii = 0;(iii < skillSplit.Length); iii++)
                        {
                            // The status panel is found by name. Example: an object named
                            // "preEnemy3" looks up "preCreatureStatEnemy3".
                            GameObject goCreatureStat = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));
                            switch (skillSplit[iii])
                            {
                                case "HEAL":       //体力回復
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgHeal").GetComponent<RawImage>(),Resources.Load<Texture2D>("Image/BattleObject/Heal"));
                                    // Total heal is max HP × SKILLCONST + floatint × 0.04.
                                    // Example: HP 200, SKILLCONST 0.3 and floatint 100 give 64,
                                    // which HealSkill pays out over about one second.
                                    StartCoroutine("HealSkill", float.Parse(drInfo["HP"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()) + floatint * 0.04f);
                                    break;
                                case "BATK":       //攻撃UP
                                    // The bonus is base ATK × SKILLCONST, the same amount
                                    // BuffSkill subtracts when the buff ends.
                                    floatAtk += float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffAtk").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffAtk"));
                                    StartCoroutine("BuffSkill", skillSplit[iii]);
                                    break;
                                case "BDEF":       //防御UP
                                    floatDef += float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    // This scale change marks the defence buff visibly, and
                                    // BuffSkill applies the opposite change when the buff ends.
                                    transform.localScale = new Vector2(transform.localScale.x - 5f, transform.localScale.y + 5f);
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
                                    // DATK adds an extra skill shot 1 unit lower than the regular
                                    // one spawned after this switch, with the same damage and
                                    // sprite.
                                    GameObject goPreSkill = Instantiate(preSkill, new Vector3(transform.position.x, transform.position.y - 1, transform.position.z), transform.rotation);
                                    // The sprite path is built from the creature type: a type of X
                                    // loads "Image/BattleObject/XSkill".
                                    Sprite spriteSkillImg = (Sprite)Resources.Load("Image/BattleObject/" + strCreType01 + "Skill", typeof(Sprite));
                                    goPreSkill.GetComponent<scrPreSkill>()._Vertor2Satr = Vector2.right;
                                    goPreSkill.GetComponent<scrPreSkill>().floatDamage = floatint;
                                    goPreSkill.GetComponent<scrPreSkill>().strType = drInfo["CRETYPE01"].ToString();
                                    goPreSkill.GetComponent<SpriteRenderer>().sprite = spriteSkillImg;
                                    goPreSkill.tag = "EnemyAttack";
                                    // Dividing 1.3 by the sprite's own size makes the shot about
                                    // 1.3 units across whatever the sprite's size.
                                    goPreSkill.transform.localScale = new UnityEngine.Vector3(1.3f / spriteSkillImg.bounds.size.x, 1.3f / spriteSkillImg.bounds.size.y, 1f);
                                    // The collider is matched to the sprite's local bounds, so
                                    // after the scaling above it covers the drawn shot.
                                    goPreSkill.GetComponent<BoxCollider2D>().size = spriteSkillImg.bounds.size;
                                    break;
                                case "SHIELD":
                                    // The shield is parented to this creature, so it moves along
                                    // with it.
                                    GameObject goShield = Instantiate((GameObject)Resources.Load("Prefabs/preShield"), new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation, transform);
                                    goShield.transform.localScale = new Vector2(2f / goShield.GetComponent<SpriteRenderer>().bounds.size.x, 2f / goShield.GetComponent<SpriteRenderer>().bounds.size.y);

                                    // As a trigger, the shield reports overlaps instead of pushing
                                    // bodies apart.
                                    goShield.AddComponent<PolygonCollider2D>();
                                    goShield.GetComponent<PolygonCollider2D>().isTrigger = true;
                                    goShield.tag = "EnemyShield";
                                    // Enemy shields go on layer 11, player shields on layer 10.
                                    goShield.layer = 11;

                                    // The shield gets half the creature's max HP, and
                                    // goTraceObject points back at this creature.
                                    goShield.GetComponent<scrShield>().floatHp = float.Parse(drInfo["HP"].ToString()) * 0.5f;
                                    goShield.GetComponent<scrShield>().goTraceObject = gameObject;
                                    break;
                            }
                        }
                    }
                }

                // The regular skill shot fires on every cooldown expiry, whether or not a special
                // skill rolled or one is already running.
                GameObject rank1PreSkill = Instantiate(preSkill, new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation);
                Sprite spriteSkillImg2 = (Sprite)Resources.Load("Image/BattleObject/" + strCreType01 + "Skill", typeof(Sprite));
                rank1PreSkill.GetComponent<scrPreSkill>()._Vertor2Satr = Vector2.right;
                rank1PreSkill.GetComponent<scrPreSkill>().floatDamage = floatint;
                rank1PreSkill.GetComponent<scrPreSkill>().strType = drInfo["CRETYPE01"].ToString();
                rank1PreSkill.GetComponent<SpriteRenderer>().sprite = spriteSkillImg2;
                rank1PreSkill.tag = "EnemyAttack";
                rank1PreSkill.transform.localScale = new UnityEngine.Vector3(1.3f / spriteSkillImg2.bounds.size.x, 1.3f / spriteSkillImg2.bounds.size.y, 1.3f);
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
    /// floatint 1000 gives 5.5 s). It then removes the same drInfo-based bonus Attck added and
    /// clears that buff's icon. Because Attck adds a BINT bonus before starting this coroutine,
    /// that bonus already counts toward the wait.
    /// </summary>
    private IEnumerator BuffSkill(string strSKILLTYPE)
    {
        isSpecialSkill = true;
        yield return new WaitForSeconds(float.Parse(drInfo["SKILLTIME"].ToString()) + floatint * 0.0005f);
        // The panel is looked up again after the wait instead of being kept from before it.
        GameObject goCreatureStat = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));
        switch (strSKILLTYPE)
        {
            case "BATK":       //攻撃UP
                floatAtk -= float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffAtk").GetComponent<RawImage>(),null);
                break;
            case "BDEF":       //防御UP
                floatDef -= float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                // Undoes the scale change made when BDEF started.
                transform.localScale = new Vector2(transform.localScale.x + 5f, transform.localScale.y - 5f);
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffDef").GetComponent<RawImage>(),null);
                break;
            case "BSPD":       //速度UP
                floatSpeed -= float.Parse(drInfo["SPD"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffSpd").GetComponent<RawImage>(),null);
                break;
            case "BINT":       //魔力UP
                floatint -= float.Parse(drInfo["INT"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffInt").GetComponent<RawImage>(), null);
                break;

        }
        // Clearing the flag lets Attck roll for special skills again.
        isSpecialSkill = false;
    }

    /// <summary>
    /// Pays the heal out in steps of a fifth of the total, one step every 0.2 seconds, and updates
    /// the HP slider each step.
    /// </summary>
    private IEnumerator HealSkill(float floatHeal)
    {
        isSpecialSkill = true;
        GameObject goCreatureState = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));
        float floatHealSec = floatHeal / 5;
        // The loop stops once less than half a step remains, which absorbs float rounding.
        // Example: 64 gives steps of 12.8, five payouts, then a remainder near 0 that is not above
        // 6.4. A zero or negative amount skips the loop and only clears the icon.
        while (floatHeal > floatHealSec / 2)
        {
            // HP is capped at the base HP in drInfo, so a heal never raises it past full.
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
  /// Walks right while isStop is false and sets the Walk animation to match.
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
        transform.position += Vector3.right *  floatSpeed/100 * Time.deltaTime / 2;
      }
      else
      {
        transform.position += Vector3.right *  floatSpeed/100 * Time.deltaTime;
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
    Animator animator = GetComponent<Animator>(); //アニメーション状態を変更するために、コンポーネント状態を取得しておく
    if(isJump)
    {
      animator.SetBool("Walk",true);
      // The impulse is applied once and the flag cleared, so each successful roll gives exactly
      // one jump.
      transform.GetComponent<Rigidbody2D>().AddForce(jumpVelocity,ForceMode2D.Impulse);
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


    // Touching Finish sets isFinish, which stops FixedUpdate from calling Move, Jump and Attck.
    if(coll.transform.tag == "Finish" )
    {
      isFinish        = true;
    }
  }

  /// <summary>
  /// Re-asserting grounding on every contact step restores the flag if Exit cleared it while
  /// another floor piece is still touched.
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
  /// A non-trigger collider on a Player object stops walking and starts Attck; trigger colliders,
  /// such as the shields made in Attck, are skipped.
  /// </summary>
  void OnTriggerEnter2D(Collider2D coll)
  {
    if((coll.gameObject.tag == "Player") && (!coll.isTrigger))
    {
      isStop  = true;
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
