/*
 * Drives an enemy creature in battle from its public fields and the stats in drInfo. Update
 * sometimes requests a random jump while the creature touches a Floor collider. FixedUpdate then
 * moves it left, applies any pending jump impulse and runs the skill roll in Attck, in that order.
 * A skill changes stats at once and starts BuffSkill or HealSkill, which later undo the buff or
 * spread the heal and update a status panel found by name. Attck and those coroutines share
 * isSpecialSkill, so no new skill is rolled while one runs.
 */
using UnityEngine;
using System.Collections;
using System.Data;

/// <summary>
/// 진짜 전투에서 적군 캐릭터를 조정하는 스크립트
/// </summary>
public class scrRunEnemy : MonoBehaviour {
    /// <summary>
    /// Jump adds this as an impulse through the Rigidbody2D, so the resulting height depends on the
    /// body's mass.
    /// </summary>
    public Vector2 jumpVelocity;
    public float floatSpeed;

    /// <summary>
    /// The three collision callbacks keep this true while a Floor collider is touching, and random
    /// jumps are rolled only while it holds.
    /// </summary>
    bool isCollision_box = false;
    bool isJump = false;
    /// <summary>
    /// Starts true, so the enemy stands still and Move only turns Walk off until other code clears
    /// it.
    /// </summary>
    public bool isStop = true;
    public bool isAttack;

    /// <summary>
    /// Jump chance for each Update frame, out of 69999; for example 700 gives about one chance in a
    /// hundred per frame on the floor.
    /// </summary>
    public int intInt;

    public float floatHP;
    public float floatAtk;
    public float floatDef;
    /// <summary>
    /// Serves as the skill chance out of 4999 and as half of the cooldown rate, and it lengthens
    /// heals and buffs.
    /// </summary>
    public float floatint;

    public bool isFinish;

    /// <summary>
    /// Must be set before the first LateUpdate, which reads it every frame; the columns used are
    /// CREATUREIMGINDEX, SKILLTYPE, SKILLCONST, SKILLTIME, HP, ATK, DEF, SPD and INT.
    /// </summary>
    public DataRow drInfo;

    clsUtill _clsUtill = new clsUtill();

    /// <summary>
    /// True while a buff or heal coroutine runs; Attck skips the skill roll while it is set.
    /// </summary>
    bool isSpecialSkill = false;
    /// <summary>
    /// Value that floatSkillCool is reset to on each skill roll.
    /// </summary>
    public float floatAdjSkill;
    /// <summary>
    /// Starts at zero, so the first FixedUpdate with isAttack set rolls for a skill at once.
    /// </summary>
    float floatSkillCool;

    void Start() {

    }

    void Update() {
        if (isCollision_box) {
            // The integer overload of Random.Range excludes the upper bound, so i runs from 1 to
            // 69999 and the jump chance is intInt in 69999.
            int i = Random.Range(1, 70000);
            if (i <= intInt) {
                isJump = true;
            }
        }
    }

    void FixedUpdate() { //FixedUpdate를 쓰는 이유는 프레임마다 속도를 일정하게 유지하기 위함이다.

        // Jump runs after Move in the same physics step, so a request set during Update is applied
        // on the next fixed step.
        Move();
        Jump();
        Attck();
    }

    /// <summary>
    /// Runs after the Animator has set this frame's sprite, then swaps it for the sprite of the
    /// same name in the creature's own sheet, so one animation can show any creature's art; the
    /// sheet is loaded through Resources on every frame.
    /// </summary>
    private void LateUpdate() {
        SpriteRenderer spriteren = GetComponent<SpriteRenderer>();
        Animator anim = GetComponent<Animator>();

        // Skips the swap when the image index is empty or no SpriteRenderer is attached.
        if (!string.IsNullOrEmpty(drInfo["CREATUREIMGINDEX"].ToString()) && spriteren) {
            Sprite[] spriteBodyImages = Resources.LoadAll<Sprite>("Image/Creature/" + drInfo["CREATUREIMGINDEX"].ToString());

            if (spriteBodyImages != null) {
                spriteren.sprite = System.Array.Find<Sprite>(spriteBodyImages, (item) => item.name == spriteren.sprite.name);
            }
        }
    }

    /// <summary>
    /// 스킬을 정하고 스킬을 적용시킨다.
    /// </summary>
    void Attck() {
        var animator = GetComponent<Animator>();

        if (isAttack) { //isAttack이 true면 공격모션이 실행된다.
            // The cooldown is reset before the roll, so it restarts even when the roll fails or a
            // skill is still active.
            if (floatSkillCool <= 0) {
                floatSkillCool = floatAdjSkill;
                if (!isSpecialSkill) {
                    // The range is 1 to 4999, so the chance is floatint in 4999; for example
                    // floatint 500 gives about one roll in ten.
                    int skillRandomNum = Random.Range(1, 5000);
                    if (skillRandomNum <= floatint) {
                        // Every listed type is applied in the same roll; for example "BATK|HEAL"
                        // raises attack and also starts a heal.
                        string[] skillType = drInfo["SKILLTYPE"].ToString().Split('|');

                        for (int i = 0; i < skillType.Length; i++) {
                            // The status panel is matched by name suffix, so an enemy named
                            // preEnemy2 uses preCreatureStatEnemy2.
                            var goCreatureState = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));

                            switch (skillType[i]) {
                                case "HEAL":
                                    _clsUtill.SetStatusImage(goCreatureState.transform.Find("imgHeal").GetComponent<UnityEngine.UI.RawImage>(),
                                    Resources.Load<Texture2D>("Image/BattleObject/Heal"));
                                    // The heal total is base HP times SKILLCONST plus floatint
                                    // times 0.04; for example HP 100, SKILLCONST 0.2 and floatint
                                    // 50 give 20 + 2 = 22.
                                    StartCoroutine("HealSkill", float.Parse(drInfo["HP"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString()) + floatint * 0.04f);
                                    break;
                                case "BATK":
                                    // Each buff adds the base stat times SKILLCONST to the current
                                    // value, and BuffSkill later subtracts the same product, so
                                    // both places must change together.
                                    floatAtk = floatAtk + float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureState.transform.Find("imgBuffAtk").GetComponent<UnityEngine.UI.RawImage>(),
                                    Resources.Load<Texture2D>("Image/BattleObject/BuffAtk"));
                                    StartCoroutine("BuffSkill", skillType[i]);
                                    break;
                                case "BDEF":
                                    floatDef = floatDef + float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    // BuffSkill's BDEF case reverses this scale change with the
                                    // opposite offsets.
                                    transform.localScale = new Vector2(transform.localScale.x - 5, transform.localScale.y + 5);
                                    _clsUtill.SetStatusImage(goCreatureState.transform.Find("imgBuffDef").GetComponent<UnityEngine.UI.RawImage>(),
                                    Resources.Load<Texture2D>("Image/BattleObject/BuffDef"));
                                    StartCoroutine("BuffSkill", skillType[i]);
                                    break;
                                case "BSPD":
                                    floatSpeed = floatSpeed + float.Parse(drInfo["SPD"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureState.transform.Find("imgBuffSpd").GetComponent<UnityEngine.UI.RawImage>(),
                                    Resources.Load<Texture2D>("Image/BattleObject/BuffSpd"));
                                    StartCoroutine("BuffSkill", skillType[i]);
                                    break;
                                case "BINT":
                                    // A BINT buff also raises the skill chance, the cooldown rate
                                    // and the length of later heals and buffs while it lasts.
                                    floatint = floatint + float.Parse(drInfo["INT"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                                    _clsUtill.SetStatusImage(goCreatureState.transform.Find("imgBuffInt").GetComponent<UnityEngine.UI.RawImage>(),
                                    Resources.Load<Texture2D>("Image/BattleObject/BuffInt"));
                                    StartCoroutine("BuffSkill", skillType[i]);
                                    break;
                                // DATK is accepted but changes nothing here.
                                case "DATK":
                                    break;
                            }
                        }
                    }
                }
            } else {
                // The cooldown shrinks by half of speed plus half of int per second; for example
                // floatAdjSkill 10 with floatSpeed 10 and floatint 10 runs out in about one
                // second. It counts down only while isAttack is true.
                floatSkillCool -= (floatSpeed / 2 + floatint / 2) * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// 버프 스킬일때 스킬의 지속시간이 끝나면,  스테이터스를 원상복구하는 기능
    /// </summary>
    /// <param name="strSKILLTYPE"></param>
    /// <returns></returns>
    IEnumerator BuffSkill(string strSKILLTYPE) {
        // Sets the flag before waiting, so Attck rolls no skill during the buff.
        isSpecialSkill = true;
        // The duration is SKILLTIME plus floatint times 0.0005 seconds, read when the wait starts;
        // for example SKILLTIME 5 and floatint 100 give 5.05 seconds.
        yield return new WaitForSeconds(float.Parse(drInfo["SKILLTIME"].ToString()) + floatint * 0.0005f);

        // The panel is looked up again after the wait rather than kept from Attck.
        var goCreatureStat = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));
        switch (strSKILLTYPE) {
            case "BATK":
                floatAtk = floatAtk - float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffAtk").GetComponent<UnityEngine.UI.RawImage>(), null);
                break;
            case "BDEF":
                floatDef = floatDef - float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                transform.localScale = new Vector2(transform.localScale.x + 5, transform.localScale.y - 5);
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffDef").GetComponent<UnityEngine.UI.RawImage>(), null);
                break;
            case "BSPD":
                floatSpeed = floatSpeed - float.Parse(drInfo["SPD"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffSpd").GetComponent<UnityEngine.UI.RawImage>(), null);
                break;
            case "BINT":
                floatint = floatint - float.Parse(drInfo["INT"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffInt").GetComponent<UnityEngine.UI.RawImage>(), null);
                break;
        }

        // Clearing the flag lets Attck roll again once the cooldown allows.
        isSpecialSkill = false;
    }


    /// <summary>
    /// Spreads the heal over steps 0.2 seconds apart; a 22 point heal adds 4.4 per step, five steps
    /// in about a second.
    /// </summary>
    IEnumerator HealSkill(float floatHeal) {
        isSpecialSkill = true;
        var goCreatureState = GameObject.Find("preCreatureStatEnemy" + name.Replace("preEnemy", string.Empty));
        float floatHealSec = floatHeal / 5;
        // The loop ends once less than half a step is left, so floating-point leftovers add no
        // sixth step.
        while (floatHeal > floatHealSec / 2) {
            // HP is capped at the base HP from drInfo, and a step that would pass the cap sets HP
            // to the cap.
            if (floatHP + floatHealSec > float.Parse(drInfo["HP"].ToString())) {
                floatHP = float.Parse(drInfo["HP"].ToString());
            } else {
                floatHP = floatHP + floatHealSec;
            }
            // The enemy's panel also names its slider PlayerHp.
            goCreatureState.transform.Find("PlayerHp").GetComponent<UnityEngine.UI.Slider>().value = floatHP;
            floatHeal -= floatHealSec;

            yield return new WaitForSeconds(0.2f);
        }

        // Clears the heal icon that Attck set.
        _clsUtill.SetStatusImage(goCreatureState.transform.Find("imgHeal").GetComponent<UnityEngine.UI.RawImage>(), null);
        isSpecialSkill = false;
    }

    /// <summary>
    /// 멈춤 상태가 아니면 움직이고, 체력이 0 이하면 절반 속도로 움직인다.
    /// </summary>
    void Move() {
        Animator animator = GetComponent<Animator>();

        if (isStop == false) {
            if (floatHP <= 0) {
                // Moves floatSpeed hundredths of a unit per second, at half speed when HP is zero
                // or less; for example floatSpeed 200 gives 2 units per second, or 1. Called from
                // FixedUpdate, Time.deltaTime returns the fixed step.
                transform.position += Vector3.left * (floatSpeed / 100) * Time.deltaTime / 2;
            }
            else {
                transform.position += Vector3.left * (floatSpeed / 100) * Time.deltaTime;
            }
            
            animator.SetBool("Walk", true);
        }

        else {
            animator.SetBool("Walk", false);
        }
    }

    /// <summary>
    /// 점프 함수
    /// </summary>
    void Jump() {
        // The flag is cleared right after the impulse, so each request gives one jump.
        if (isJump == true) {
            transform.GetComponent<Rigidbody2D>().AddForce(jumpVelocity, ForceMode2D.Impulse);
            isJump = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D coll) {
        // Touching a floor allows jump rolls in Update.
        if (coll.transform.tag == "Floor") {
            isCollision_box = true;
        }

        // Reaching Finish plays Attack, stops movement and sets isFinish for other scripts to
        // read.
        if (coll.transform.tag == "Finish") {
            var goAnimator = GetComponent<Animator>();
            goAnimator.SetTrigger("Attack");
            isStop = true;
            isFinish = true;
        }
    }

    /// <summary>
    /// Keeps the flag true while resting on a floor.
    /// </summary>
    private void OnCollisionStay2D(Collision2D coll) {
        if (coll.transform.tag == "Floor") {
            isCollision_box = true;
        }
    }

    /// <summary>
    /// Leaving any Floor collider clears the flag, even if another floor contact remains, until
    /// that contact's next Stay call sets it again.
    /// </summary>
    private void OnCollisionExit2D(Collision2D coll) {
        if (coll.transform.tag == "Floor") {
            isCollision_box = false;
        }
    }
}
