/*
 * Runs one player creature in a 2D battle stage. It walks left while not stopped, and jumps on
 * Space or left click while it touches a Floor-tagged collider. Once an Enemy's solid collider
 * enters its trigger, it stops and keeps spawning attack and skill prefabs on two countdown
 * timers. Update only records input, and FixedUpdate then runs Move, Jump and Attck unless
 * isFinish is set. Stats come from public fields and from the drInfo row: buffs add base-row
 * amounts, and a coroutine later subtracts the same amounts. Status icons and the HP slider live
 * on the object named "preCreatureStatPlayer" plus this object's name with "prePlayer" removed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using UnityEngine.UI;

public class scrStagePlayer : MonoBehaviour
{
    private clsUtill _clsUtill = new clsUtill();

    public Vector2 jumpVelocity;
    public float floatSpeed;
    public float floatHP;
    public float floatAtk;
    public float floatDef;
    public float floatint;
    public float floatAdjAtk;
    public float floatAdjSkill;
    /// <summary>
    /// Picks the attack colour through clsUtill and the skill sprite path
    /// "Image/BattleObject/&lt;value&gt;Skill".
    /// </summary>
    public string strCreType01;

    /// <summary>
    /// Set and cleared only by the Floor collision callbacks below, and the only gate on jumping.
    /// </summary>
    private bool isCollision_box;
    private bool isJump;

    /// <summary>
    /// Starts true, so Move keeps the creature still until outside code clears it; an Enemy trigger
    /// sets it true again.
    /// </summary>
    public bool isStop = true;
    public bool isFinish;
    public bool isAttack;

    private float floatFlip = 1;

    /// <summary>
    /// Countdowns that start at 0, so the first attack and skill fire on the first tick with
    /// isAttack set. Each one is reset to floatAdjAtk or floatAdjSkill when it fires.
    /// </summary>
    private float floatAtkCool;
    private float floatSkillCool;
    /// <summary>
    /// True while a buff or heal coroutine runs, and while it is true no new special skill is
    /// rolled.
    /// </summary>
    private bool isSpecialSkill;

    /// <summary>
    /// Every numeric column here goes through float.Parse each time it is read, so an empty or
    /// non-numeric HP, ATK, DEF, SPD, INT, SKILLCONST or SKILLTIME throws a FormatException at that
    /// point.
    /// </summary>
    public DataRow drInfo;
    public GameObject preAttack;
    public GameObject preSkill;

    void Awake()
    {
        // Unity ignores targetFrameRate while vSyncCount is non-zero, so vsync is turned off
        // first.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
    }

    void Start()
    {
    }
    void Update()
    {
        // Only a flag is recorded here; the impulse is applied in FixedUpdate so it lands on a
        // physics step.
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            if (isCollision_box)
            {
                isJump = true;
            }
        }

        if (floatHP <= 0)
        {
            Destroy(GetComponent<PolygonCollider2D>());
        }

        // A creature that falls off the stage takes its stat UI object with it; GameObject.Find
        // returns null if that object is gone, and the next line then throws.
        if (transform.position.y < -10)
        {
            GameObject goCreatureStats = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", ""));
            Destroy(goCreatureStats.gameObject);
            Destroy(gameObject);
        }
    }

    void FixedUpdate()
    {
        if (!isFinish)
        {
            Move();
            Jump();
            Attck();
        }
    }

    void LateUpdate()
    {
        SpriteRenderer spriteren = GetComponent<SpriteRenderer>();
        Animator animator = GetComponent<Animator>();

        // The Animator sets a sprite by name each frame; running after it, this swaps in the
        // same-named sprite from this creature's folder. For example, an index "12" loads
        // Image/Creature/12. A folder missing that frame name yields a null sprite.
        if (!string.IsNullOrEmpty(drInfo["CREATUREIMGINDEX"].ToString()))
        {
            if (spriteren)
            {
                Sprite[] sprites = Resources.LoadAll<Sprite>("Image/Creature/" + drInfo["CREATUREIMGINDEX"].ToString());

                if (sprites != null)
                    spriteren.sprite = System.Array.Find(sprites, item => item.name == spriteren.sprite.name);
            }
        }
    }

    /// <summary>
    /// Runs two independent timers only while isAttack is set. The attack timer drains at
    /// (floatSpeed + floatAtk) / 2 per second. For example, floatAdjAtk 10 with speed 4 and atk 6
    /// drains 5 per second, so it fires about every 2 seconds.
    /// </summary>
    private void Attck()
    {
        Animator animator = GetComponent<Animator>();

        if (isAttack)
        {
            if (floatAtkCool <= 0)
            {
                floatAtkCool = floatAdjAtk;

                // The shot spawns half a unit below centre, heading left, and carries floatAtk as
                // it stands at spawn time, buffs included.
                GameObject goInsAtk = Instantiate(preAttack, new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z), transform.rotation);

                goInsAtk.GetComponent<scrPreAttack>()._Vertor2Satr = Vector2.left;
                goInsAtk.GetComponent<scrPreAttack>().colorAttack = _clsUtill.CreType01ToColor(strCreType01);
                goInsAtk.GetComponent<scrPreAttack>().floatDamage = floatAtk;
                goInsAtk.tag = "PlayerAttack";

                animator.SetTrigger("Attack");
            }
            else
            {
                floatAtkCool -= ((floatSpeed / 2) + (floatAtk / 2)) * Time.deltaTime;
            }

            if (floatSkillCool <= 0)
            {
                floatSkillCool = floatAdjSkill;

                if (!isSpecialSkill)
                {
                    // With int arguments Random.Range excludes the maximum, so the roll is 1 to
                    // 4999. A floatint of 500 passes on 500 of 4999 values, about 10%.
                    float floatSpecialAttckResult = Random.Range(1, 5000);

                    if (floatSpecialAttckResult <= floatint)
                    {
                        GameObject goCreatureStats = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", ""));

                        // Several skills can be chained with '|', such as "BATK|HEAL", and each is
                        // applied in order; unmatched tokens do nothing.
                        string[] strSkilType = drInfo["SKILLTYPE"].ToString().Split('|');

                        for (int i = 0; i < strSkilType.Length; i++)
                        {
                            switch (strSkilType[i])
                            {
                                case "HEAL":
                                    _clsUtill.SetStatusImage(goCreatureStats.transform.Find("imgHeal").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/Heal"));
                                    // Total heal is base HP × SKILLCONST + floatint × 0.04. For
                                    // example HP 200, SKILLCONST 0.3 and int 100 give 60 + 4 = 64,
                                    // which HealSkill spreads over five ticks.
                                    StartCoroutine("HealSkill", float.Parse(drInfo["HP"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()) + floatint * 0.04f);
                                    break;
                                case "BATK":
                                    // BuffSkill later subtracts this same product, so the stat
                                    // returns to its pre-buff value only if ATK and SKILLCONST in
                                    // drInfo are unchanged in between.
                                    floatAtk += float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureStats.transform.Find("imgBuffAtk").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffAtk"));
                                    StartCoroutine("BuffSkill", strSkilType[i]);
                                    break;
                                case "BDEF":
                                    floatDef += float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    // The defence buff also grows the sprite by 5 on each axis,
                                    // and BuffSkill shrinks it by the same 5.
                                    transform.localScale = new Vector2(transform.localScale.x + 5f, transform.localScale.y + 5f);
                                    _clsUtill.SetStatusImage(goCreatureStats.transform.Find("imgBuffDef").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffDef"));
                                    StartCoroutine("BuffSkill", strSkilType[i]);
                                    break;
                                case "BSPD":
                                    floatSpeed += float.Parse(drInfo["SPD"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureStats.transform.Find("imgBuffSpd").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffSpd"));
                                    StartCoroutine("BuffSkill", strSkilType[i]);
                                    break;
                                case "BINT":
                                    floatint += float.Parse(drInfo["INT"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureStats.transform.Find("imgBuffInt").GetComponent<RawImage>(), Resources.Load<Texture2D>("Image/BattleObject/BuffInt"));
                                    StartCoroutine("BuffSkill", strSkilType[i]);
                                    break;
                                case "DATK":
                                    // DATK adds one extra skill shot one unit below centre, on top
                                    // of the default shot spawned after this roll.
                                    GameObject goInsDeteSkill = Instantiate(preSkill, new Vector3(transform.position.x, transform.position.y - 1, transform.position.z), transform.rotation);
                                    Sprite spSkilMap = (Sprite)Resources.Load("Image/BattleObject/" + strCreType01 + "Skill", typeof(Sprite));

                                    goInsDeteSkill.GetComponent<scrPreSkill>()._Vertor2Satr = Vector2.left;
                                    goInsDeteSkill.GetComponent<scrPreSkill>().floatDamage = floatint;
                                    goInsDeteSkill.GetComponent<scrPreSkill>().strType = drInfo["CRETYPE01"].ToString();
                                    goInsDeteSkill.GetComponent<SpriteRenderer>().sprite = spSkilMap;
                                    goInsDeteSkill.tag = "PlayerAttack";
                                    // The skill shot is sized to 1.3 units whatever its sprite's
                                    // size. The collider takes the sprite's own size, so the scale
                                    // makes it 1.3 units too.
                                    goInsDeteSkill.transform.localScale = new Vector3(1.3f / spSkilMap.bounds.size.x, 1.3f / spSkilMap.bounds.size.y, 1f);
                                    goInsDeteSkill.GetComponent<BoxCollider2D>().size = spSkilMap.bounds.size;
                                    break;
                                case "SHIELD":
                                    // The shield is parented to the player so it follows it, and
                                    // it is scaled to 2 units whatever its sprite's size. Its
                                    // trigger collider is added only after that scale is set. Its
                                    // HP is half the base HP.
                                    GameObject goInsShield = Instantiate((GameObject)Resources.Load("Prefabs/preShield"), new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation, transform);
                                    goInsShield.transform.localScale = new Vector2(2f / goInsShield.GetComponent<SpriteRenderer>().bounds.size.x, 2f / goInsShield.GetComponent<SpriteRenderer>().bounds.size.y);

                                    goInsShield.AddComponent<PolygonCollider2D>();
                                    goInsShield.GetComponent<PolygonCollider2D>().isTrigger = true;
                                    goInsShield.tag = "PlayerShield";
                                    goInsShield.layer = 10;
                                    goInsShield.GetComponent<scrShield>().floatHp = float.Parse(drInfo["HP"].ToString()) * 0.5f;
                                    goInsShield.GetComponent<scrShield>().goTraceObject = gameObject;
                                    break;
                            }
                        }
                    }
                }

                // Whenever the skill timer fires, this default shot spawns whether or not a
                // special skill was rolled. It is sized to 1.3 units like the DATK shot.
                GameObject goDfltInsDeteSkill = Instantiate(preSkill, new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation);
                Sprite dfltSpSkilMap = (Sprite)Resources.Load("Image/BattleObject/" + strCreType01 + "Skill", typeof(Sprite));

                goDfltInsDeteSkill.GetComponent<scrPreSkill>()._Vertor2Satr = Vector2.left;
                goDfltInsDeteSkill.GetComponent<scrPreSkill>().floatDamage = floatint;
                goDfltInsDeteSkill.GetComponent<scrPreSkill>().strType = drInfo["CRETYPE01"].ToString();
                goDfltInsDeteSkill.GetComponent<SpriteRenderer>().sprite = dfltSpSkilMap;
                goDfltInsDeteSkill.tag = "PlayerAttack";
                goDfltInsDeteSkill.transform.localScale = new Vector3(1.3f / dfltSpSkilMap.bounds.size.x, 1.3f / dfltSpSkilMap.bounds.size.y, 1f);
                goDfltInsDeteSkill.GetComponent<BoxCollider2D>().size = dfltSpSkilMap.bounds.size;

                animator.SetTrigger("Attack");
            }
            else
            {
                // Same drain scheme as the attack timer, but driven by floatSpeed and floatint.
                floatSkillCool -= ((floatSpeed / 2) + (floatint / 2)) * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Waits SKILLTIME + floatint × 0.0005 seconds, then undoes the buff named by the argument.
    /// floatint is read when the wait starts, after a BINT buff has already been added. For
    /// example, SKILLTIME 5 and int 200 give 5.1 seconds.
    /// </summary>
    IEnumerator BuffSkill(string strSKILLTYPE)
    {
        isSpecialSkill = true;

        yield return new WaitForSeconds(float.Parse(drInfo["SKILLTIME"].ToString()) + floatint * 0.0005f);

        // Looked up again after the wait, so a stat object destroyed during the buff leaves this
        // null.
        GameObject goCreatureStat = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", ""));

        switch (strSKILLTYPE)
        {
            case "BATK":
                floatAtk -= float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffAtk").GetComponent<RawImage>(), null);

                break;
            case "BDEF":
                floatDef -= float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                transform.localScale = new Vector2(transform.localScale.x - 5f, transform.localScale.y - 5f);
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffDef").GetComponent<RawImage>(), null);

                break;
            case "BSPD":
                floatSpeed -= float.Parse(drInfo["SPD"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffSpd").GetComponent<RawImage>(), null);

                break;
            case "BINT":
                floatint -= float.Parse(drInfo["INT"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffInt").GetComponent<RawImage>(), null);

                break;
        }

        isSpecialSkill = false;
    }

    /// <summary>
    /// Splits the heal into five equal portions, one every 0.2 seconds, each capped at base HP. The
    /// loop compares against half a portion so float rounding cannot add a sixth tick. With 64, the
    /// remainders are 64, 51.2, 38.4, 25.6 and 12.8, all above 6.4, and then about 0 stops it. A
    /// heal of 0 runs no ticks.
    /// </summary>
    IEnumerator HealSkill(float floatHeal)
    {
        isSpecialSkill = true;

        GameObject goCreatureState = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", ""));

        float floatHealSec = floatHeal / 5f;

        while (floatHeal > floatHealSec / 2f)
        {
            if (floatHP + floatHealSec > float.Parse(drInfo["HP"].ToString()))
            {
                floatHP = float.Parse(drInfo["HP"].ToString());
            }
            else
            {
                floatHP += floatHealSec;
            }

            // The slider gets raw HP, so its maximum has to be on the same scale as drInfo HP.
            goCreatureState.transform.Find("PlayerHp").GetComponent<Slider>().value = floatHP;
            floatHeal -= floatHealSec;

            yield return new WaitForSeconds(0.2f);
        }

        _clsUtill.SetStatusImage(goCreatureState.transform.Find("imgHeal").GetComponent<RawImage>(), null);

        isSpecialSkill = false;
    }

    /// <summary>
    /// Moves left at floatSpeed / 100 units per second, or half that at 0 HP. Time.deltaTime inside
    /// FixedUpdate is the fixed step. For example, floatSpeed 200 moves 2 units per second.
    /// </summary>
    private void Move()
    {
        Animator animator = GetComponent<Animator>();

        if (!isStop)
        {
            if (floatHP <= 0f)
            {
                transform.position += Vector3.left * (floatSpeed / 100) * Time.deltaTime / 2;
            }
            else
            {
                transform.position += Vector3.left * (floatSpeed / 100) * Time.deltaTime;
            }

            animator.SetBool("Walk", true);
        }
        else
        {
            animator.SetBool("Walk", false);
        }
    }

    private void Jump()
    {
        if (isJump)
        {
            Animator animator = GetComponent<Animator>();
            animator.SetBool("Walk", true);

            // One impulse per press, since the flag is cleared right after. Walk is set back to
            // false within the same call, and Move sets it again on the next step.
            transform.GetComponent<Rigidbody2D>().AddForce(jumpVelocity, ForceMode2D.Impulse);
            isJump = false;

            animator.SetBool("Walk", false);
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.transform.tag == "Floor")
        {
            isCollision_box = true;
        }
    }

    /// <summary>
    /// Stay re-asserts contact every physics step, so the flag is still true on the next step after
    /// any Exit from another Floor-tagged collider.
    /// </summary>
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
        // Only solid Enemy colliders count, so trigger colliders tagged Enemy do not halt the
        // walk.
        if (coll.gameObject.tag == "Enemy" && !coll.isTrigger)
        {
            isStop = true;
            isAttack = true;
        }
    }

    private void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Enemy" && !coll.isTrigger)
        {
            // Leaving clears only isAttack; isStop stays true, so the creature does not walk on by
            // itself.
            isAttack = false;
        }
    }
}
