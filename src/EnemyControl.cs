/*
 * Drives a computer-controlled player by producing the inputs a human would give: a steering
 * direction and a trail fire press. MyUpdate runs timers for attack, escape, movement and trail
 * release, each acting when its timer runs out and then rerolling it, and then turns ForwardAngle
 * toward TargetForward. MyFixedUpdate turns those choices into physics: it pushes the head along
 * the chosen direction, clamps it to the map, and releases, pulls back or reties the trail. Escape
 * is decided before movement in each frame, so onEscape is current when the move decision reads
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyControl : Player
{

    private float randomPointTime;
    private Vector3 randomPoint;
    private float attackDecisionTime;
    private float escapeDecisionTime;
    private float nonTiedTime;
    public Vector3 inputVectorForMove;
    public bool fireButtonDown;
    private bool onEscape;

    /// <summary>
    /// Reused buffer for GetNearObjects; cleared before each query since that call only appends.
    /// </summary>
    private List<GameObj> nearObjects;

    /// <summary>
    /// Maximum turn speed in degrees per second.
    /// </summary>
    private float TurnRate = 750;
    private float MoveDecay = 0.5f;

    public override void MyStart(){

        // Takes the next shared id from GameManager.playerID; MakeEscapeDecision uses it to skip
        // this player's own trail.
        id = ++GameManager.playerID;

        tied = true;
        spring.enabled = true;
        isDead = false;
        score = 0;
        bodyScale = 1;
        trailScale = 1;
        earnedMass = 0;
        spring.transform.localScale = Vector3.one;
        headTransform.localScale = Vector3.one * bodyScale;
        speedScale = 1;
        attackDecisionTime = Random.Range(0.3f, 0.7f);
        fireButtonDown = false;
        nonTiedTime = Random.Range(3f, 7f);
        nearObjects = new List<GameObj>();

        base.MyStart();
    }

    public void SetDirection(Vector2 dir){
        inputVectorForMove = dir;
        SetRotation();
    }

    private void SetRotation(){
        
        // For (1, 1) the atan2 form gives 45 - 90 = -45, and the branch below replaces it with 360
        // - 45 = 315, the same heading modulo 360; axis-aligned inputs such as (0, 1) keep the
        // atan2 value, here 0.
        TargetForward = Mathf.Atan2(inputVectorForMove.y, inputVectorForMove.x) * Mathf.Rad2Deg - 90;

        // These branches replace the atan2 result whenever neither component is zero. Both measure
        // the angle from the up axis, as the player's car does.
        if (inputVectorForMove.x > 0 && inputVectorForMove.y > 0) {
            TargetForward = 360 - Vector2.Angle(Vector2.up, inputVectorForMove);
        }
        else if (inputVectorForMove.x < 0 && inputVectorForMove.y > 0) {
            TargetForward = Vector2.Angle(Vector2.up, inputVectorForMove);
        }
        else if (inputVectorForMove.x > 0 && inputVectorForMove.y < 0) {
            TargetForward = 360 - Vector2.Angle(Vector2.up, inputVectorForMove);
        }
        else if (inputVectorForMove.x < 0 && inputVectorForMove.y < 0) {
            TargetForward = Vector2.Angle(Vector2.up, inputVectorForMove);
        }
    }

    public override void MyFixedUpdate(){


        //---------------------------------control Move

        if(inputVectorForMove.sqrMagnitude > 0.001f ){
    		// Force scales with speedScale; inputs below a squared length of 0.001 apply no force.
    		mainRigidbody.AddForce(inputVectorForMove.normalized*speedScale*minMoveForce);
        }

        if(mainRigidbody.velocity.x != 0 || mainRigidbody.velocity.y != 0){

            //Clamp in map
            headTransform.position = new Vector3(Mathf.Clamp(headTransform.position.x, 0.5f, 99.5f), 
                                                    Mathf.Clamp(headTransform.position.y, 0.5f, 99.5f), 
                                                        0);
            // Position is refreshed only while the body is moving, from the clamped head; the 0.5
            // to 99.5 bounds match the 100-unit grid used by CollisionSystem.
            Position = headTransform.position;
        }

        //------------------------------------Control Trail
        if(fireButtonDown){
            // A press while tied releases the trail and is consumed at once; while untied the
            // press stays down and pulls the trail toward the head with a force of 50 on each
            // fixed step until it reties.
            if(tied){
                fireButtonDown = false;
                tied = false;
                spring.enabled = false;
            } else {
                Vector3 dir = (Vector3)Position - trailRigidbody.transform.position;   
                trailRigidbody.AddForce(dir.normalized*50f);
            }
        }
        // Retying clears the press and delays the next release by 10 to 30 seconds.
        if(CheckTiedPosition()){
            nonTiedTime = UnityEngine.Random.Range(10f, 30f);
            fireButtonDown = false;
            tied = true;
        }
    }    

    public override void MyUpdate(){

        MakeAttackDecision();
        MakeEscapeDecision();
        MakeMoveDecision();
        TrailTiedControl();

        // Turns by at most TurnRate*deltaTime along the shorter way; at 750 degrees per second and
        // a 0.02 second frame that is 15 degrees.
        if(ForwardAngle != mod(TargetForward, 360)){
            float angle = Mathf.DeltaAngle(ForwardAngle, TargetForward);
            float turnAmt = Mathf.Min(Mathf.Abs(angle), TurnRate*Time.deltaTime)*Mathf.Sign(angle);
            ForwardAngle += turnAmt;
            ForwardAngle = mod(ForwardAngle, 360);
        }

        base.MyUpdate();

    }
    
    private bool CheckTiedPosition(){
        
        if(tied){
            return false;
        }

        // The trail counts as back once it is within (bodyScale + trailScale)/1.7 of the head,
        // about 1.18 units with both scales at 1; the spring is re-enabled here.
        if((Position - (Vector2)trailRigidbody.transform.position).magnitude < (bodyScale + trailScale)/1.7f){
            spring.enabled = true;
            return true;
        } else {
            return false;
        }
    }
    /// <summary>
    /// When its timer expires, sets the fire press, which releases a tied trail or recalls a loose
    /// one in MyFixedUpdate; the next expiry is 1 to 3 seconds later unless retying sets a longer
    /// delay.
    /// </summary>
    private void TrailTiedControl(){
        if((nonTiedTime -= Time.deltaTime) <= 0){
            nonTiedTime = UnityEngine.Random.Range(1f, 3f);
        } else {
            return;
        }

        fireButtonDown = true;
    }

    private void MakeEscapeDecision(){
        if((escapeDecisionTime -= Time.deltaTime) <= 0){
            escapeDecisionTime = Random.Range(0.5f, 0.8f);
        } else {
            return;
        }

        onEscape = false;

        Vector2 moveAmount = Vector2.zero;

        // Sums the raw offsets from every other player's trail lying within trailScale + 3 of this
        // head, 4 units for trailScale 1, and steers along their normalized sum.
        for(int i =0; i < GameManager.instance.allPlayers.Count; i++){

            Player other = GameManager.instance.allPlayers[i];

            if(other.id != id){
                Vector2 displacement = (this.Position - other.GetTrailPosition());
                if(displacement.magnitude < other.trailScale + 3f){
                    moveAmount += displacement;
                }
            }
        }

        if(moveAmount != Vector2.zero){
            onEscape = true;
            SetDirection(moveAmount.normalized);
        }
    }

    private void MakeAttackDecision(){
        if((attackDecisionTime -= Time.deltaTime) <= 0){
            attackDecisionTime = Random.Range(0.1f, 0.25f);
        } else {
            return;
        }

        // Only a loose trail that is not already being recalled can start an attack.
        if(tied || fireButtonDown){
            return;
        }

        Vector2 t_dir = GetTrailPosition() - Position;
        // Casts from the head toward the trail over exactly their distance; if the first collider
        // hit is tagged car, the press is set so the trail is pulled back toward the head.
        RaycastHit2D rch = Physics2D.Raycast(Position,t_dir, t_dir.magnitude);

        if(rch.collider != null){

            if(rch.collider.CompareTag("car")){
                fireButtonDown = true;
            }
        }
    }

    private void MakeMoveDecision(){

        if((randomPointTime -= Time.deltaTime) <= 0){
            randomPointTime = UnityEngine.Random.Range(1.5f, 2.75f);
        } else {
            return;
        }

        // While escaping, the escape direction is kept.
        if(onEscape){
            return;
        }

        float minDistance = 10000;
        GameObj nearEobj = null;
        Vector3 attackPoint = Vector3.zero;

        nearObjects.Clear();
        // Targets the nearest dead mass within 5 cells; if there is none, or it sits exactly on
        // the head, a random direction is taken and the next move decision comes 2 to 3.5 seconds
        // later instead.
        CollisionSystem.instance.GetNearObjects(Position, nearObjects, 5);
        
        foreach(GameObj gobj in nearObjects){
            Vector2 dif = gobj.position - Position;
            float distance = dif.magnitude;
            if(distance < minDistance){
                minDistance = distance;
                nearEobj = gobj;
            }
        }

        if(nearEobj != null){
            attackPoint = nearEobj.position - Position;
        } 

        if(attackPoint != Vector3.zero){
            SetDirection(attackPoint.normalized);
        } else {
            randomPointTime = UnityEngine.Random.Range(2f, 3.5f);

            randomPoint = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            SetDirection(randomPoint.normalized);
        }
    }
}
