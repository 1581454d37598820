/*
 * Drifts dead mass along animVector by speed each update, picking a random direction and a 0.7 to
 * 2 second timer whenever the timer runs out.
 */
using System;
using UnityEngine;

public class DeadMass : GameObj{

    public DeadMass(bool isDeadMass) : base(isDeadMass){

    }

    public override void MyUpdate(){
        
        if((animTime -= Time.deltaTime) <= 0f){
            animVector = UnityEngine.Random.insideUnitCircle;
            animTime = UnityEngine.Random.Range(0.7f, 2f);
        }

        position += animVector * speed;
    }
}
