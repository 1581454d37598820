/*
 * Base class for every moving body in a match: a head rigidbody and a trail rigidbody joined by a
 * distance joint. EarnExp turns collected mass into score and trail size, and SpawnDeadMass
 * scatters pickups whose number follows that trail size. MyStart begins a five-second spawn period
 * that MyUpdate counts down; when it ends, IsDeadable becomes true and the spawn animation stops.
 * Subclasses override IsPlayer, MyStart and the update hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Player
{
    public int id;
    public bool isDead;

    //Main Body
    public Transform headTransform;
    public Rigidbody2D mainRigidbody;

    //Connector Body
    public Rigidbody2D trailRigidbody;

    public Vector2 Position;
    public float ForwardAngle;
    public float TargetForward;

    public Vector2 MoveVector;

    public string name;

    public SpriteRenderer sprite;

    public int score;

    public float earnedMass;

    public Text nameTxt;

    public LineRenderer line;

    public bool tied;

    public float spawnTime;

    public float bodyScale = 1;
    public float trailScale = 1;

    public int minMoveForce = 2400;

    public float speedScale = 1;

    public DistanceJoint2D spring;

    public Skin skin;

    private bool isPlayingAnimation;

    public Player()
    {
        isDead = false;
        tied = true;
    }

    public bool IsDeadable()
    {
        return spawnTime <= 0f;
    }

    public Vector2 GetTrailPosition()
    {
        return trailRigidbody.gameObject.transform.position;
    }

    public Vector2 GetPlayerPosition()
    {
        return mainRigidbody.gameObject.transform.position;
    }

    public Vector2 GetTrailDirection()
    {
        return trailRigidbody.velocity;
    }

    public virtual bool IsPlayer()
    {
        return false;
    }

    public virtual void EarnExp(float earnedValue)
    {
        earnedMass += earnedValue;

        score = (int)(earnedMass * 4);

        // Scale grows with the square root of mass: earnedMass 56.52 gives sqrt(9) / 1.5 = 2, so
        // trailScale becomes 3 and score 226.
        float scale = Mathf.Sqrt(earnedMass / 6.28f) / 1.5f;

        trailScale = 1 + scale;
        spring.transform.localScale = trailScale * Vector3.one;

        if (IsPlayer())
        {
            GameManager.instance.guiManager.scoreInGameTxt.text = score.ToString();
            // Only the local player's growth widens the camera; scale 2 gives a size of 9.08.
            GameManager.instance.myCamera.orthographicSize = 9 + scale/25f;
        }
    }

    public void SpawnDeadMass()
    {
        // The count grows linearly with trailScale: 1 gives (int)29.58 = 29 pickups, and 3 gives
        // 88.
        int deadMassCount = (int)(trailScale * 3 * 3.14f * 3.14f);

        List<GameObj> newDeadMasses = new List<GameObj>();

        for (int i = 0; i < deadMassCount; i++)
        {
            GameObject go = PoolManager.instance.SpawnDeadMass();

            GameObj obj = new DeadMass(true);
            obj.transform = go.transform;
            obj.scale = 0.2f;
            obj.sprite.color = Color.white;
            obj.sprite.sprite = skin.deadMass;

            // Each pickup lands within trailScale / 2 of the trail, then is clamped into the 0 to
            // 99 play area.
            Vector2 newPos = GetTrailPosition() + (UnityEngine.Random.insideUnitCircle * trailScale /2);

            newPos.x = Mathf.Clamp(newPos.x, 0,99);
            newPos.y = Mathf.Clamp(newPos.y, 0,99);
            obj.position = newPos;
            newDeadMasses.Add(obj);
        }
        // The pickups are handed to the collision system as one batch.
        if(newDeadMasses.Count > 0)
        CollisionSystem.instance.AddDeadMasses(newDeadMasses);
    }
    
    public virtual void MyUpdate()
    {
        spawnTime -= Time.deltaTime;

        // The isPlayingAnimation flag makes the Stop calls happen once, not on every frame after
        // the countdown ends.
        if(spawnTime <= 0 && isPlayingAnimation)
        {
            isPlayingAnimation = false;
            mainRigidbody.gameObject.GetComponent<Animation>().Stop();
            trailRigidbody.gameObject.GetComponent<Animation>().Stop();
        }
    }

    public virtual void MyFixedUpdate()
    {

    }

    public virtual void MyStart()
    {
        spawnTime = 5f;
        mainRigidbody.gameObject.GetComponent<Animation>().Play("Player");
        trailRigidbody.gameObject.GetComponent<Animation>().Play("Player");
        isPlayingAnimation = true;
    }

    /// <summary>
    /// Floored modulo: unlike %, the result takes the sign of b, so mod(-30, 360) = -30 - 360 *
    /// (-1) = 330.
    /// </summary>
    protected float mod(float a, float b)
    {
        return a - b * Mathf.Floor(a / b);
    }

    public virtual void StartFireJoystick()
    {

    }

    public virtual void EndFireJoystick()
    {

    }

}
