/*
 * Drives the player's creature in battle from its public fields and the stats in drInfo. Update
 * turns a Space press or a left click into a jump request, but only while the creature touches a
 * Floor collider. FixedUpdate then moves it left, applies the pending impulse and runs the skill
 * roll in Attck, in that order. A skill changes stats at once and starts BuffSkill or HealSkill,
 * which later undo the buff or spread the heal and update a status panel found by name. Attck and
 * those coroutines share isSpecialSkill, so no new skill is rolled while one runs.
 */
using UnityEngine;
using System.Collections;
using System.Data;

/// <summary>
/// 진짜 전투에서 플레이어 캐릭터를 조정하는 스크립트
/// </summary>
public class scrRunPlayer : MonoBehaviour {
    /// <summary>
    /// Jump adds this as an impulse through the Rigidbody2D, so the resulting height depends on the
    /// body's mass.
    /// </summary>
    public Vector2 jumpVelocity;
    public float floatSpeed;

    public float floatHP;
    public float floatAtk;
    public float floatDef;
    /// <summary>
    /// Serves as the skill chance out of 4999 and as half of the cooldown rate, and it lengthens
    /// heals and buffs.
    /// </summary>
    public float floatint;
    /// <summary>
    /// Must be set before the first LateUpdate, which reads it every frame; the columns used are
    /// CREATUREIMGINDEX, SKILLTYPE, SKILLCONST, SKILLTIME, HP, ATK, DEF, SPD and INT.
    /// </summary>
    public DataRow drInfo;
    

    /// <summary>
    /// The collision callbacks keep this true while a Floor collider is touching; input jumps count
    /// only while it holds.
    /// </summary>
    bool isCollision_box = false;
    bool isJump = false;
    /// <summary>
    /// Starts true, so the creature stands still and Move only turns Walk off until other code
    /// clears it.
    /// </summary>
    public bool isStop = true;
    /// <summary>
    /// Set when the creature reaches a Finish collider, for other scripts to read.
    /// </summary>
    public bool isFinish;
    public bool isAttack;

    /// <summary>
    /// Value that floatSkillCool is reset to on each skill roll.
    /// </summary>
    public float floatAdjSkill;
    /// <summary>
    /// True while a buff or heal coroutine runs; Attck skips the skill roll while it is set.
    /// </summary>
    bool isSpecialSkill = false;
    /// <summary>
    /// Starts at zero, so the first FixedUpdate with isAttack set rolls for a skill at once.
    /// </summary>
    float floatSkillCool;

    clsUtill _clsUtill = new clsUtill();

    void Start() {
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0) ){ //스페이스바나, 마우스 좌클릭시 점프함수로 들어간다.
            // Presses in the air are dropped, not queued for landing.
            if (isCollision_box == true) {
                isJump = true;
            }
        }
    }

    void FixedUpdate() { //FixedUpdate를 쓰는 이유는 프레임마다 속도를 일정하게 유지하기 위함이다.
        // Input is read in Update and applied here, so a press lasting one frame is not lost
        // between fixed steps.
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
            if(floatSkillCool <= 0) {
                floatSkillCool = floatAdjSkill;
                if (!isSpecialSkill) {
                    // The range is 1 to 4999, since the upper bound is excluded, so the chance is
                    // floatint in 4999; for example floatint 500 gives about one roll in ten.
                    int skillRandomNum = Random.Range(1, 5000);
                    if(skillRandomNum <= floatint) {
                        // Every listed type is applied in the same roll; for example "BSPD|BDEF"
                        // raises speed and defence together.
                        string[] skillType = drInfo["SKILLTYPE"].ToString().Split('|');

                        for (int i = 0; i < skillType.Length; i++) {
                            // The status panel is matched by name suffix, so a creature named
                            // prePlayer1 uses preCreatureStatPlayer1.
                            var goCreatureState = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", string.Empty));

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
                                    // The defence buff enlarges the creature by 5 on both axes,
                                    // and BuffSkill's BDEF case shrinks it back by the same
                                    // amount.
                                    transform.localScale = new Vector2(transform.localScale.x + 5, transform.localScale.y + 5);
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
                // floatAdjSkill 20 with floatSpeed 30 and floatint 10 runs out in about one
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
        var goCreatureStat = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", string.Empty));
        switch (strSKILLTYPE) {
            case "BATK":
                floatAtk = floatAtk - float.Parse(drInfo["ATK"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                _clsUtill.SetStatusImage(goCreatureStat.transform.Find("imgBuffAtk").GetComponent<UnityEngine.UI.RawImage>(), null);
                break;
            case "BDEF":
                floatDef = floatDef - float.Parse(drInfo["DEF"].ToString()) * float.Parse(drInfo["SKILLCONST"].ToString());
                transform.localScale = new Vector2(transform.localScale.x - 5, transform.localScale.y - 5);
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
    /// Spreads the heal over steps 0.2 seconds apart; a 22 point heal adds 4.4 per step.
    /// </summary>
    IEnumerator HealSkill(float floatHeal) {
        isSpecialSkill = true;
        var goCreatureState = GameObject.Find("preCreatureStatPlayer" + name.Replace("prePlayer", string.Empty));
        // Five steps of one fifth each; the loop ends once less than half a step is left, so
        // floating-point leftovers add no sixth step.
        float floatHealSec = floatHeal / 5;
        while (floatHeal > floatHealSec / 2) {
            // HP is capped at the base HP from drInfo, and a step that would pass the cap sets HP
            // to the cap.
            if (floatHP + floatHealSec > float.Parse(drInfo["HP"].ToString())) {
                floatHP = float.Parse(drInfo["HP"].ToString());
            } else {
                floatHP = floatHP + floatHealSec;
            }
            // The panel slider shows current HP after each step.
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
            
            // Walk stays on while moving, even at zero HP.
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
        if (isJump == true) {
            // The flag is cleared right after the impulse, so each press gives one jump.
            transform.GetComponent<Rigidbody2D>().AddForce(jumpVelocity, ForceMode2D.Impulse);
            isJump = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D coll) {
        // Touching a floor lets Update accept jump input.
        if (coll.transform.tag == "Floor") {
            isCollision_box = true;
        }

        // Reaching Finish plays Attack, stops movement and sets isFinish.
        if (coll.transform.tag == "Finish") {
            var goAnimator = GetComponent<Animator>();
            goAnimator.SetTrigger("Attack");
            isStop = true;
            isFinish = true;
        }
    }

    private void OnCollisionStay2D(Collision2D coll) {
        // Keeps the flag true while resting on a floor.
        if (coll.transform.tag == "Floor") {
            isCollision_box = true;
        }
    }

    /// <summary>
    /// 바닥에서 점프 중일 때
    /// </summary>
    private void OnCollisionExit2D(Collision2D coll) {
        // Leaving any Floor collider clears the flag, even if another floor contact remains, until
        // that contact's next Stay call sets it again.
        if (coll.transform.tag == "Floor") {
            isCollision_box = false;
        }
    }
}
