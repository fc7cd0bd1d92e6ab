/*
 * Each frame after animation, replaces the renderer's current sprite with the same-named sprite
 * from the sheet at strImgPathName. If no name matches, the sprite becomes null and later frames
 * skip the swap.
 */
using System;
using UnityEngine;

public class scrIdleSprite : MonoBehaviour
{
    public string strImgPathName;
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void LateUpdate ()
    {
        SpriteRenderer spriteCreature = GetComponent<SpriteRenderer>();
        Animator anim = GetComponent<Animator>();
        if (!string.IsNullOrEmpty(strImgPathName) && spriteCreature && spriteCreature.sprite)
        {
            Sprite[] sprBatchAssets = Resources.LoadAll<Sprite>(strImgPathName);
            if (sprBatchAssets != null)
            {
                spriteCreature.sprite = Array.Find(sprBatchAssets, item => item.name == spriteCreature.sprite.name);
            }
        }
	}
}
