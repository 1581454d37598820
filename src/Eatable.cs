/*
 * Moves food 0.09 units per update along a direction re-rolled every 3 to 10 seconds, keeping both
 * coordinates within 0.5 to 99.5.
 */
using System;
using UnityEngine;

public class Eatable : GameObj{

    public Eatable(bool isDeadMass) : base(isDeadMass){

    }

    public override void MyUpdate(){
        
        if((animTime -= Time.deltaTime) <= 0f){
            animVector = UnityEngine.Random.insideUnitCircle;
            animTime = UnityEngine.Random.Range(3f, 10f);
        }

        position += animVector * 0.09f;
        position = new Vector2(Mathf.Clamp(position.x, 0.5f, 99.5f), Mathf.Clamp(position.y, 0.5f, 99.5f));
    }
}
