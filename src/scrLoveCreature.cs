/*
 * Wanders a creature sideways: ChangeMovement picks a random direction every second, Move walks
 * that way each physics step and flips the sprite, and LateUpdate replaces the animator's sprite
 * with the same-named one from this creature's own sheet. Touching a Finish object stops movement.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrLoveCreature : MonoBehaviour {
    public Rigidbody2D rbodyLoveCreature = null;
    public Vector2 jumpVelocity;

    public float floatSpeed = 0f;
    public float floatHP = 0f;

    public DataRow drInfo = null;

    private int movementFlag = 0;
    private bool isCollision_box = false;
    public bool isStop = false;

    // Use this for initialization
    void Start () {
        StartCoroutine(nameof(ChangeMovement));
    }

    private void FixedUpdate() {
        Move();
    }

    void LateUpdate() {
        SpriteRenderer spriten = GetComponent<SpriteRenderer>();
        Animator anim = GetComponent<Animator>();

        // drInfo must be assigned before the first LateUpdate. The sheet under Image/Creature/
        // named by CREATUREIMGINDEX should hold a sprite for every name the animator uses, since
        // Array.Find yields null when none matches.
        if (!string.IsNullOrEmpty(drInfo["CREATUREIMGINDEX"].ToString()) && spriten)
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>("Image/Creature/" + drInfo["CREATUREIMGINDEX"].ToString());
            if (sprites != null) {
                spriten.sprite = Array.Find(sprites, item => item.name == spriten.sprite.name);
            }
        }
    }

    void Move() {
        if (!isStop) {
            Vector3 moveVelocity = Vector3.zero;
            Animator anim = GetComponent<Animator>();

            if (movementFlag == 1) {
                moveVelocity = Vector3.left;

                // Left keeps the x scale positive and right negates it, so the sprite flips with
                // the walking direction.
                transform.localScale = new Vector3((Math.Abs(transform.localScale.x)), transform.localScale.y, transform.localScale.z);
                anim.SetBool("Walk", true);
            } else if (movementFlag == 2) {
                moveVelocity = Vector3.right;

                transform.localScale = new Vector3((Math.Abs(transform.localScale.x) * -1), transform.localScale.y, transform.localScale.z);
                anim.SetBool("Walk", true);
            } else {
                anim.SetBool("Walk", false);
            }

            // Speed is floatSpeed hundredths of a unit per second: a floatSpeed of 200 moves 2
            // units per second.
            transform.position += moveVelocity * ((floatSpeed / 100) * Time.deltaTime);
        }
    }

    IEnumerator ChangeMovement() {
        // The integer overload of Range excludes the upper bound, so the flag is 0 (idle), 1
        // (left) or 2 (right).
        movementFlag = UnityEngine.Random.Range(0, 3);
        yield return new WaitForSeconds(1f);
        
        StartCoroutine(nameof(ChangeMovement));
    }

    private void OnCollisionEnter2D(Collision2D coll) {
        if (coll.transform.tag == "Floor") {
            isCollision_box = true;

        } else if (coll.transform.tag == "Finish") {
            isStop = true;
        }
    }

    void OnCollisionStay2D(Collision2D coll) {
        if (coll.transform.tag == "Floor") {
            isCollision_box = true;
        }
    }
    void OnCollisionExit2D(Collision2D coll) {
        if (coll.transform.tag == "Floor") {
            isCollision_box = false;
        }
    }
}
