/*
 * Exposes whether this UI element is being held: isPressed becomes true on pointer down and false
 * on pointer up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonInputer : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
    public bool isPressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
    }
}
