/*
 * Plays an Animator's Highlighted, Normal and Pressed triggers in response to pointer events on
 * this object. The Animator must sit on the same GameObject and is cached in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonAnimator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {
    private Animator buttonAnimator;
    
    private void Start()
    {
        buttonAnimator = GetComponent<Animator>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        buttonAnimator.SetTrigger("Highlighted");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        buttonAnimator.SetTrigger("Normal");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        buttonAnimator.SetTrigger("Pressed");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // hovered lists the objects under the pointer at release, so letting go over the button
        // goes back to Highlighted and letting go elsewhere goes back to Normal.
        var pointerUpTarget = eventData.hovered.Contains(gameObject);

        if (pointerUpTarget)
        {
            buttonAnimator.SetTrigger("Highlighted");
        }
        else
        {
            buttonAnimator.SetTrigger("Normal");
        }
    }
}
