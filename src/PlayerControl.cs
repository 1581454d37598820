/*
 * The locally controlled Player. The move joystick's direction pushes the head on each physics
 * step and steers its facing. The fire joystick releases the trail from its joint and then pulls
 * it back until it is close enough to rejoin. MyStart resets score, mass, scales and tie state
 * before the base spawn period begins.
 */
using UnityEngine;

public class PlayerControl : Player
{
    float TurnRate = 750;
    float MoveDecay = 0.5f;

    Vector2 forceVector;

    Vector3 inputVectorForMove;
    Vector3 oldinputVectorForMove;

    public PlayerControl()
        :base()
    {
    }

    public override bool IsPlayer()
    {
        return true;
    }

    public override void MyStart()
    {
        // Each start takes a fresh id from the shared counter.
        id = ++GameManager.playerID;

        tied = true;
        isDead = false;

        score = 0;

        bodyScale = 1;
        trailScale = 1;

        earnedMass = 0;

        spring.transform.localScale = Vector3.one;

        headTransform.localScale = Vector3.one * bodyScale;

        speedScale = 1;

        GameManager.instance.guiManager.scoreInGameTxt.text = score.ToString();

        base.MyStart();
    }

    public override void MyFixedUpdate()
    {
        // Stored here and read by MyUpdate, so turning follows the input from the latest physics
        // step.
        inputVectorForMove = MoveJoystick.direction;

        if (inputVectorForMove.sqrMagnitude > 0.001f)
            mainRigidbody.AddForce(inputVectorForMove.normalized * speedScale * minMoveForce);

        if (mainRigidbody.velocity.x != 0 || mainRigidbody.velocity.y != 0)
        {
            // Keeps the head inside 0.5 to 99.5; Position is refreshed only while the body moves.
            headTransform.position = new Vector3(Mathf.Clamp(headTransform.position.x, 0.5f, 99.5f),
                                                    Mathf.Clamp(headTransform.position.y, 0.5f, 99.5f), 0);
            Position = headTransform.position;
        }

        if (FireJoystick.isDown)
        {
            // The first press while tied only cuts the joint, and clearing isDown consumes it;
            // holding afterwards pulls the trail toward the head with force 50 on each physics
            // step.
            if(tied)
            {
                FireJoystick.isDown = false;
                tied = false;
                spring.enabled = false;

                GameManager.instance.guiManager.throwBallTxt.SetActive(false);
                GameManager.instance.guiManager.holdBolTxt.SetActive(true);
            }
            else
            {
                Vector3 dir = (Vector3)Position - trailRigidbody.transform.position;

                trailRigidbody.AddForce(dir.normalized * 50);
            }
        }
        
        if (CheckTiedPosition()){
            FireJoystick.isDown = false;
            tied = true;

            GameManager.instance.guiManager.throwBallTxt.SetActive(true);
            GameManager.instance.guiManager.holdBolTxt.SetActive(false);
        }
    }

    bool CheckTiedPosition()
    {
        if (tied)
            return false;
        // The rejoin distance is (bodyScale + trailScale) / 1.7; with both scales at 1 it is about
        // 1.18.
        if ((Position - (Vector2)trailRigidbody.transform.position).magnitude < (bodyScale + trailScale)/1.7f)
        {
            Debug.Log("geldi mi");

            spring.enabled = true;
            return true;
        }
        return false;
    }

    public override void MyUpdate()
    {
        if(inputVectorForMove.sqrMagnitude > 0.001f)
            TargetForward = Mathf.Atan2(inputVectorForMove.normalized.y, inputVectorForMove.normalized.x) * Mathf.Rad2Deg - 90;

        // TurnRate update
        if (ForwardAngle != mod(TargetForward, 360))
        {
            float amount = Mathf.DeltaAngle(ForwardAngle, TargetForward);

            // Turns by the shortest signed angle, capped at 750 degrees per second: from 350
            // toward 10 the gap is 20, and at deltaTime 0.016 the step is 12, giving 362, which
            // wraps to 2.
            float steer = Mathf.Min(Mathf.Abs(amount), TurnRate * Time.deltaTime) * Mathf.Sign(amount);
            ForwardAngle += steer;
            ForwardAngle = mod(ForwardAngle, 360);
        }

        base.MyUpdate();
    }

}
