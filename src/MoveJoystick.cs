/*
 * Turns pointer presses and drags into an on-screen stick: the knob follows the pointer within
 * movementRange of the base, and the static direction and angle hold the latest unit direction for
 * other code to read without a reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MoveJoystick : MonoBehaviour , IPointerUpHandler , IDragHandler , IPointerDownHandler
{
    public int movementRange;
    public RectTransform buttonBack;  
    public RectTransform buttonKnob;

    static public Vector2 direction;
    static public float angle;

    public void Reset()
    {
        buttonKnob.position = buttonBack.position;
        direction = Vector2.zero;
    }

    void MyUpdate(PointerEventData data)
    {
        Vector2 pos = data.position;
        Vector2 buttonBackPos = buttonBack.position;
        
        Vector2 vector2 = pos - buttonBackPos;
        // A pointer exactly on the base's centre changes nothing, since a zero vector has no
        // direction, so the previous direction is kept.
        if (vector2.sqrMagnitude > 0)
        {
            if (vector2.magnitude > movementRange)
            {
                // Example: movementRange 100 and a pointer 150 units to the right place the knob
                // 100 units right, with direction (1, 0).
                pos = buttonBackPos + vector2.normalized * movementRange;
            }
            buttonKnob.position = pos;
            
            direction = vector2.normalized;
            // Rad2Deg converts radians to degrees, so a touch straight up gives 90.
            angle = Mathf.Atan2(direction.y , direction.x) * Mathf.Rad2Deg;
        }
    }
    

    public void OnDrag(PointerEventData eventData)
    {
        MyUpdate(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        MyUpdate(eventData);
    }

    /// <summary>
    /// Releasing recentres the knob and zeroes direction, which stops movement; angle keeps its
    /// last value.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        buttonKnob.position = buttonBack.position;
        direction = Vector2.zero;
    }
}
