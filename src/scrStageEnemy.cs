/*
 * Runs one enemy creature in a side-scrolling battle. FixedUpdate moves it right, fires any queued
 * jump and runs its attack and skill timers, and it stops doing all of this once it touches a
 * "Finish" collider. A "Player" trigger stops the creature and starts its attacks. Floor contact
 * lets it roll random jumps whose odds grow with floatint. Attacks and skills spawn projectile
 * prefabs tagged "EnemyAttack". Special skills read stats from drInfo, and the BuffSkill and
 * HealSkill coroutines undo buffs or spread healing over time. A matching "preCreatureStatEnemy"
 * UI object shows HP and status icons and is destroyed along with the enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Data;
using UnityEngine.UI;

public class scrStageEnemy : MonoBehaviour
{
    clsUtill _clsUtill = new clsUtill();

	/// <summary>
	/// Zeroed in Update once HP reaches zero, so later jumps add no force.
	/// </summary>
	public Vector2 jumpVelocity;   //경로에서 점프하는 용.
	public float floatSpeed;
	public float floatAtk;
    public float floatDef;
    /// <summary>
    /// Used as the numerator of the jump and special-skill chances, as base skill damage and in the
    /// skill cooldown drain rate.
    /// </summary>
    public float floatint;
    /// <summary>
    /// Reset value for floatAtkCool each time an attack fires; larger values mean longer gaps
    /// between attacks.
    /// </summary>
    public float floatAdjAtk;
    public float floatAdjSkill;

    public GameObject preAttack;
    public GameObject preSkill;
    public string strCreType01;

    /// <summary>
    /// Only while this is true (touching a Floor collider) can Update roll a jump.
    /// </summary>
    private bool isCollision_box = false;
    private bool isJump = false;
    
    public float floatHP = 0;
    public bool isFinish = false;
    /// <summary>
    /// Starts true, and nothing in this class sets it false, so the creature stands still until
    /// outside code clears it.
    /// </summary>
    public bool isStop = true;
    public bool isAttack = false;
    /// <summary>
    /// Both cooldowns start at 0, so the first attack and the first skill fire on the first physics
    /// step where isAttack is true.
    /// </summary>
    private float floatAtkCool = 0;
    private float floatSkillCool = 0;
    /// <summary>
    /// Set by BuffSkill and HealSkill while they run; while it is true, no new special skill can be
    /// rolled.
    /// </summary>
    bool isSpecialSkill = false;

    /// <summary>
    /// Must hold the columns SKILLTYPE, HP, ATK, DEF, SPD, INT, SKILLCONST, SKILLTIME and
    /// CRETYPE01. The numeric ones are parsed with float.Parse each time they are read.
    /// </summary>
    public DataRow drInfo;
    public DataRow drInfoSkill;

    private void Awake()
    {
        // Unity ignores targetFrameRate while vSync is on, so vSync is switched off first to get
        // the 60 fps cap.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()

	{
        if (isCollision_box)
        {
            // The integer Range excludes its upper bound, so each frame's chance is
            // floatint/69999; with floatint 70 that is about 0.1% per frame on the floor.
            var randIntStat = Random.Range(1, 70000);
            if (randIntStat <= floatint)
            {
                isJump = true;
            }
        }

        if (floatHP <= 0)
        {
            isAttack = false;
            isStop = true;
            jumpVelocity = new Vector2(0,0);
        }

        // Creatures that fall off the stage are removed together with their stat panel. The panel
        // name is built from this object's name, so "preEnemy3" maps to "preCreatureStatEnemy3".
        if (transform.position.y < -10)
        {
            GameObject goCreatureStat = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));
            Destroy(goCreatureStat.gameObject);
            Destroy(gameObject);
        }
    }

    private void FixedUpdate()
    {
        // Once the creature reaches Finish, it stops moving, jumping and attacking for good,
        // because isFinish is never reset.
        if (!isFinish)
        {
            Move();
            Jump();
            Attck();
        }
    }
    
    private void Attck()
    {
        var anim = GetComponent<Animator>();

        if (isAttack)
        {
            if (floatAtkCool <= 0)
            {
                floatAtkCool = floatAdjAtk;
                // The projectile spawns 7.5 units below the creature's pivot and is set to travel
                // right.
                var goAttack = Instantiate(preAttack, new Vector3(transform.position.x, transform.position.y - 7.5f, transform.position.z), transform.rotation);
                goAttack.GetComponent<scrPreAttack>()._Vertor2Satr = Vector2.right;
                goAttack.GetComponent<scrPreAttack>().colorAttack = _clsUtill.CreType01ToColor(strCreType01); 
                goAttack.GetComponent<scrPreAttack>().floatDamage = floatAtk;
                goAttack.tag = "EnemyAttack";
                anim.SetTrigger("Attack");
            }
            else
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step. The cooldown drains
                // at (speed + atk) / 2 per second, so with floatAdjAtk 10, speed 8 and atk 12 the
                // rate is 10 and an attack fires about once a second.
                floatAtkCool -= ((floatSpeed / 2) + (floatAtk / 2)) * Time.deltaTime;
            }

            if (floatSkillCool <= 0)
            {
                floatSkillCool = floatAdjSkill;
                if (!isSpecialSkill)
                {
                    // The chance is floatint/9999. It is only rolled when the skill cooldown
                    // expires and no buff or heal coroutine is running.
                    var randIntStat = Random.Range(1, 10000);
                    if (randIntStat <= floatint)
                    {
                        // SKILLTYPE is pipe-separated, so a value such as "HEAL|BATK" applies
                        // every listed effect in order.
                        var ArrSkillType = drInfo["SKILLTYPE"].ToString().Split('|');
                        for (int i = 0; i < ArrSkillType.Length; i++)
                        {
                            GameObject goCreatureStat = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));
                            switch (ArrSkillType[i])
                            {
                                case "HEAL":
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgHeal").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/Heal"));
                                    // The total heal is base HP × SKILLCONST + floatint × 0.04.
                                    // For example, HP 100, SKILLCONST 0.2 and floatint 50 give 20
                                    // + 2 = 22, which HealSkill hands out over time.
                                    StartCoroutine("HealSkill", (float.Parse(drInfo["HP"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString())) + (floatint * 0.04f));
                                    break;

                                case "BATK":
                                    // BuffSkill later subtracts the same formula, so the buff
                                    // cancels exactly only if the ATK and SKILLCONST in drInfo are
                                    // unchanged meanwhile.
                                    floatAtk = floatAtk + (float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()));
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffAtk").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffAtk"));
                                    StartCoroutine("BuffSkill", ArrSkillType[i]);
                                    break;

                                case "BDEF":
                                    floatDef = floatDef + (float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()));
                                    // The squash in scale is reversed by BuffSkill when the buff
                                    // ends.
                                    transform.localScale = new Vector2(transform.localScale.x - 5, transform.localScale.y + 5);
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffDef").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffDef"));
                                    StartCoroutine("BuffSkill", ArrSkillType[i]);
                                    break;

                                case "BSPD":
                                    floatSpeed = floatSpeed + (float.Parse(drInfo["SPD"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()));
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffSpd").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffSpd"));
                                    StartCoroutine("BuffSkill", ArrSkillType[i]);
                                    break;

                                case "BINT":
                                    floatint = floatint + (float.Parse(drInfo["INT"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()));
                                    _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffInt").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffInt"));
                                    StartCoroutine("BuffSkill", ArrSkillType[i]);
                                    break;

                                case "DATK":
                                    // This is an extra projectile with floatint as damage, spawned
                                    // 6.5 units down instead of the 7.5 used by the regular skill
                                    // below.
                                    var goSkillDebuf = Instantiate(preSkill, new Vector3(transform.position.x, transform.position.y - 6.5f, transform.position.z), transform.rotation);
                                    Sprite SPSkillDeBuf = (Sprite)Resources.Load("Image/BattleObject/" + strCreType01 + "Skill", typeof(Sprite));

                                    goSkillDebuf.GetComponent<scrPreSkill>()._Vertor2Satr = Vector2.right;
                                    goSkillDebuf.GetComponent<scrPreSkill>().floatDamage = floatint;
                                    goSkillDebuf.GetComponent<scrPreSkill>().strType = drInfo["CRETYPE01"].ToString();
                                    goSkillDebuf.GetComponent<SpriteRenderer>().sprite = SPSkillDeBuf;
                                    goSkillDebuf.tag = "EnemyAttack";
                                    // Dividing by the sprite's size makes the projectile about 1.3
                                    // units across whatever the texture size: a sprite 2 units
                                    // wide gets an x scale of 0.65. The collider is then sized to
                                    // the sprite's unscaled bounds, so the scale shrinks it by the
                                    // same amount.
                                    goSkillDebuf.transform.localScale = new Vector3(1.3f / SPSkillDeBuf.bounds.size.x, 1.3f / SPSkillDeBuf.bounds.size.y, 1.3f);
                                    goSkillDebuf.GetComponent<BoxCollider2D>().size = SPSkillDeBuf.bounds.size;
                                    break;

                                case "SHIELD":
                                    // The shield is parented to the creature, and scrShield also
                                    // keeps it at the creature's x and y each frame through
                                    // goTraceObject.
                                    var goShield = Instantiate((GameObject)Resources.Load("Prefabs/preShield"), new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation, transform);
                                    // Scales the shield to roughly 8 units across, based on the
                                    // rendered bounds measured right after spawning.
                                    goShield.transform.localScale = new Vector2(8 / goShield.GetComponent<SpriteRenderer>().bounds.size.x, 8 / goShield.GetComponent<SpriteRenderer>().bounds.size.y);
                                    goShield.AddComponent<PolygonCollider2D>();
                                    goShield.GetComponent<PolygonCollider2D>().isTrigger = true;
                                    goShield.tag = "EnemyShield";
                                    goShield.layer = 11;
                                    // The shield gets half of the creature's base HP from drInfo,
                                    // not half of its current HP.
                                    goShield.GetComponent<scrShield>().floatHp = float.Parse(drInfo["HP"].ToString()) * 0.5f;
                                    goShield.GetComponent<scrShield>().goTraceObject = this.gameObject;
                                    break;
                            }
                        }
                    }
                }
                // The regular skill fires on every cooldown expiry, whether or not a special skill
                // was rolled. Its damage is floatint plus a random float from 1 to INT × 0.5.
                var floatSkillINT = floatint + Random.Range(1, float.Parse(drInfo["INT"].ToString()) * 0.5f);
                var goSkill = Instantiate(preSkill, new Vector3(transform.position.x, transform.position.y - 7.5f, transform.position.z), transform.rotation);
                Sprite SPSkill = (Sprite)Resources.Load("Image/BattleObject/" + strCreType01 + "Skill", typeof(Sprite));
                
                goSkill.GetComponent<scrPreSkill>()._Vertor2Satr = Vector2.right;
                goSkill.GetComponent<scrPreSkill>().floatDamage = floatSkillINT;
                goSkill.GetComponent<scrPreSkill>().strType = drInfo["CRETYPE01"].ToString();
                goSkill.GetComponent<SpriteRenderer>().sprite = SPSkill;
                goSkill.tag = "EnemyAttack";
                goSkill.transform.localScale = new Vector3(1.3f / SPSkill.bounds.size.x, 1.3f / SPSkill.bounds.size.y, 1.3f);
                goSkill.GetComponent<BoxCollider2D>().size = SPSkill.bounds.size;
                anim.SetTrigger("Attack");
            }
            else
            {
                // The skill cooldown drains at (speed + int) / 2 per second, so intelligence
                // speeds up skills just as attack speeds up attacks.
                floatSkillCool -= ((floatSpeed / 2) + (floatint / 2)) * Time.deltaTime;
            }
        }
    }

    //버프 스킬처리
    IEnumerator BuffSkill(string strSKILLTYPE)
    {
        isSpecialSkill = true;

        // The buff lasts SKILLTIME + floatint × 0.0005 seconds. floatint is read once here, after
        // a BINT buff has already been added, so SKILLTIME 5 and floatint 200 give 5.1 s.
        yield return new WaitForSeconds(float.Parse(drInfo["SKILLTIME"].ToString()) + (floatint * 0.0005f));
        GameObject goCreatureStat = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));

        // Each case reverses the matching case in Attck using the same formula, and clears the
        // icon by passing a null texture.
        switch (strSKILLTYPE)
        {
            case "BATK":
                floatAtk = floatAtk - (float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()));
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffAtk").GetComponent<RawImage>(), null);
                break;

            case "BDEF":
                floatDef = floatDef - (float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()));
                transform.localScale = new Vector2(transform.localScale.x + 5, transform.localScale.y - 5);
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffDef").GetComponent<RawImage>(), null);
                break;

            case "BSPD":
                floatSpeed = floatSpeed - (float.Parse(drInfo["SPD"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()));
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffSpd").GetComponent<RawImage>(), null);
                break;

            case "BINT":
                floatint = floatint - (float.Parse(drInfo["INT"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()));
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffInt").GetComponent<RawImage>(), null);
                break;
        }
        isSpecialSkill = false;
    }

    //회복 스킬처리
    IEnumerator HealSkill(float floatHeal)
    {
        isSpecialSkill = true;
        GameObject goCreatureState = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));
        // The heal is applied in five equal steps, 0.2 s apart.
        float floatHealSec = floatHeal / 5;

        // Comparing against half a step keeps the count at five despite float rounding. With 22
        // the step is 4.4, and the loop runs at 22, 17.6, 13.2, 8.8 and 4.4, then stops near 0. A
        // heal of 0 runs no steps.
        while (floatHeal > floatHealSec / 2)
        {
            // HP is clamped to the base HP from drInfo, so extra healing past full is lost.
            if ((floatHP + floatHealSec) > float.Parse(drInfo["HP"].ToString()))
            {
                floatHP = float.Parse(drInfo["HP"].ToString());
            }
            else
            {
                floatHP += floatHealSec;
            }
            // The slider is written in raw HP units, so its range must match the HP scale.
            goCreatureState.transform.Find("PlayerHp").GetComponent<Slider>().value = floatHP;
            floatHeal -= floatHealSec;
            yield return new WaitForSeconds(0.2f);
        }
        _clsUtill.SetStatusImage(goCreatureState.transform.Find("imgHeal").GetComponent<RawImage>(), null);
        isSpecialSkill = false;
    }
    private void Move()
    {
        var anim = GetComponent<Animator>();

        if (!isStop)
        {
            
            if (floatHP <= 0)
            {
                // Speed is divided by 100, so floatSpeed 200 moves the creature 2 units per
                // second. At zero HP it moves at half that rate.
                transform.position += Vector3.right * (floatSpeed / 100) * Time.deltaTime / 2;
            }
            else
            {
                transform.position += Vector3.right * (floatSpeed / 100) * Time.deltaTime;
            }            
            anim.SetBool("Walk", true);
        }
        else
        {
            anim.SetBool("Walk", false);
        }
    }

    private void Jump()
    {
        var anim = GetComponent<Animator>();
        //점프
        if (isJump)
        {
            anim.SetBool("Walk", true);
            // A single impulse is applied per roll, and the flag is cleared so the next jump needs
            // a new roll from Update. Walk is set true and back to false within the same call.
            transform.GetComponent<Rigidbody2D>().AddForce(jumpVelocity, ForceMode2D.Impulse);
            isJump = false;
            anim.SetBool("Walk", false);
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.transform.tag == "Floor")
        {
            isCollision_box = true;
        }

        // The Finish contact latches isFinish, which FixedUpdate checks before any movement or
        // attack.
        if (coll.transform.tag == "Finish")
        {
            isFinish = true;
        }
    }

    private void OnCollisionStay2D(Collision2D coll)
    {
        if (coll.transform.tag == "Floor")
        {
            isCollision_box = true;
        }
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.transform.tag == "Floor")
        {
            isCollision_box = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Only solid colliders tagged Player start combat, so trigger colliders such as
        // projectiles are ignored. Nothing in this class turns isAttack off again.
        if (coll.gameObject.tag == "Player" && !coll.isTrigger)
        {
            isStop = true;
            isAttack = true;
        }
    }

    private void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Enemy" && !coll.isTrigger)
        {
        }
    }
}
