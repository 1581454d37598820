/*
 * Handles a UI fire control in one of two modes: with isJusrPress it hides the knob and forwards
 * press and release to the local player's StartFireJoystick and EndFireJoystick; otherwise it acts
 * as a joystick whose knob follows the pointer within movementRange. The static direction, angle
 * and isDown are shared by every instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FireJoystick : MonoBehaviour, IPointerUpHandler, IDragHandler, IPointerDownHandler {
	
	public int movementRange;

	public RectTransform buttonBack;
	public RectTransform buttonKnob;

	public static Vector2 direction;
	public static float angle;
	public static bool isDown;

    public bool isJusrPress;

	// Use this for initialization
	void Start () {
		isDown = false;
        if(isJusrPress){
            buttonKnob.gameObject.SetActive(false);
        }
	}
	
	public void Reset(){
		buttonKnob.position = buttonBack.position;
		isDown = false;
	}

	void MyUpdate(PointerEventData data){
		
		Vector2 pos = data.position;
		Vector2 backPos = buttonBack.position;

		Vector2 dif = (pos - backPos);

		if(dif.sqrMagnitude <= 0){
			return;
		} 

		// With movementRange 50 and the pointer 80 pixels right of the base, the knob stops at 50
		// pixels, direction is (1, 0) and angle is 0 degrees.
		if(dif.magnitude > movementRange){
			pos = backPos + (dif).normalized*movementRange;
		}


		buttonKnob.position = pos;
		
		direction = (dif).normalized;

		angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
	}

	public void OnDrag(PointerEventData eventData){	
        if(!isJusrPress){
			MyUpdate(eventData);
		}
	}


    public void OnPointerDown (PointerEventData eventData){	
        if(isJusrPress){
           GameManager.instance.myPlayer.StartFireJoystick();
        } else {
			MyUpdate(eventData);
		}
        isDown = true;
	}

	 public void OnPointerUp (PointerEventData eventData){
        if(isJusrPress){
           GameManager.instance.myPlayer.EndFireJoystick();
        } else {
			buttonKnob.position = buttonBack.position;
		}
		isDown = false;
	}
}
