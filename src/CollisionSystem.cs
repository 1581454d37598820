/*
 * Keeps food and dead-mass items in a 100 by 100 grid of bucket lists, one per unit cell, and runs
 * the collision tests between players and between players and those items. Start fills the grid
 * with food, AddNewlyCreatedMass and AddDeadMasses insert dead mass, and GameObjUpdate moves items
 * and re-buckets those that change cell. The check methods read each player's head and trail
 * positions, award experience on contact, pool eaten dead mass and relocate eaten food, so
 * deadMasess and the grid buckets must change together on every insert and removal. GetNearObjects
 * lets the AI query the grid.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class CollisionSystem : MonoBehaviour{


    /// <summary>
    /// Assigned in Start, so it is null for any caller that runs before this component has started.
    /// </summary>
    public static CollisionSystem instance;
    /// <summary>
    /// Dead-mass items that can currently be eaten; each one added here is also added to the map
    /// bucket of its cell.
    /// </summary>
    public List<GameObj> deadMasess;
    public GameObject eatablePrefab;
    /// <summary>
    /// Filled once in Start; food is never removed from this list, only moved to a new position and
    /// bucket when eaten.
    /// </summary>
    public List<GameObj> eatables;

    /// <summary>
    /// Spatial grid: map[y*resolution + x] holds the items whose position truncates to cell (x, y),
    /// so a position of (12.7, 3.2) lives in bucket 3*100 + 12 = 312.
    /// </summary>
    public List<GameObj>[] map;
    private int resolution = 100;

    /// <summary>
    /// Counts GameObjUpdate calls so that dead mass moves only on every third call.
    /// </summary>
    private int counter = 0;

    private void Start(){

        eatables = new List<GameObj>();
        deadMasess = new List<GameObj>();

        instance = this;

        // One bucket per unit cell, 10000 in all with resolution 100.
        map = new List<GameObj>[resolution*resolution];
        

        for(int i = 0; i < resolution*resolution; i++){
            map[i] = new List<GameObj>();
        }

        // Spawns 125 food items at whole-number cells; Random.Range with int arguments excludes
        // the upper bound, so each coordinate falls in 1 to 98, away from the grid edge.
        for(int i = 0; i < 125; i++){
            
            GameObject newEatable = GameObject.Instantiate(eatablePrefab);
            Vector2 pos = new Vector2(UnityEngine.Random.Range(1, resolution - 1), UnityEngine.Random.Range(1, resolution - 1));

            GameObj new_obj = new Eatable(false);

            new_obj.transform = newEatable.transform;
            new_obj.position = pos;
            new_obj.scale = 0.5f;

		    eatables.Add(new_obj);
            // The position holds whole numbers here, so the bucket index needs no clamping.
            map[(int)pos.y*resolution + (int)pos.x].Add(new_obj);
        }
    }

    /// <summary>
    /// Tests each unordered pair of players once (j starts after i), in both directions: a player's
    /// head touching the other's trail kills the head's owner. The outer loop stops one short
    /// because the last player has no later partner. A pair is skipped whenever either player is
    /// dead or not deadable, so such a player can neither die nor cause a death here.
    /// </summary>
    public void CheckPlayerCollisions(List<Player> players){

        for(int i = 0; i < players.Count - 1; i++){

            Player player1 = players[i];
            if(player1.isDead || !player1.IsDeadable()){
                continue;
            }

            float p1_x = player1.Position.x;
            float p1_y = player1.Position.y;
            float p1_t_x = player1.GetTrailPosition().x;
            float p1_t_y = player1.GetTrailPosition().y;

            for(int j = i + 1; j < players.Count; j++){

                Player player2 = players[j];
                if(player2.isDead || player1.isDead || !player2.IsDeadable()){
                    continue;
                }

                float p2_t_x = player2.GetTrailPosition().x;
                float p2_t_y = player2.GetTrailPosition().y;

                float di_p1_x = p2_t_x - p1_x;
                float di_p1_y = p2_t_y - p1_y;
                // Contact radius is the mean of the two diameters; with bodyScale 1 and trailScale
                // 1 it is 1, and squared distances are compared, so no square root is taken.
                float distance_1 = (player1.bodyScale + player2.trailScale)/2;
                if(player1.IsDeadable() && di_p1_x*di_p1_x + di_p1_y*di_p1_y < distance_1*distance_1){
                    
                    player1.isDead = true;
                    player1.SpawnDeadMass();

                    // The flag is false when the human player made the kill, which also counts
                    // toward kills, and true when the human player is the one killed.
                    if(player2.IsPlayer()){
                        GUiManager.instance.KillNotification(player1.name, false);
                        XpManager.instance.AddKill();
                    } else if(player1.IsPlayer()){
                        GUiManager.instance.KillNotification(player2.name, true);
                    }
                }

                // This second test runs even if player1 just died above, so both players of a pair
                // can die in the same pass.
                float p2_x = player2.Position.x;
                float p2_y = player2.Position.y;
                
                float di_p2_x = p2_x - p1_t_x;
                float di_p2_y = p2_y - p1_t_y;
                float distance_2 = (player1.trailScale + player2.bodyScale)/2;
                if(player2.IsDeadable() && di_p2_x*di_p2_x + di_p2_y*di_p2_y < distance_2*distance_2){
                    
                    player2.isDead = true;
                    player2.SpawnDeadMass();

                    if(player1.IsPlayer()){
                        GUiManager.instance.KillNotification(player2.name, false);
                        XpManager.instance.AddKill();
                    } else if(player2.IsPlayer()){
                        GUiManager.instance.KillNotification(player1.name, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grid-based food and dead-mass pickup, first for the head and then for the trail of each
    /// living player, looking only at buckets around each point instead of every item.
    /// </summary>
    public void CheckPlayerToStaticCollision(List<Player> players){

        for(int i =0; i < players.Count; i++){

            Player player = players[i];
            if(player.isDead){
                continue;
            }

            //Head - static
            float p_x = player.Position.x;
            float p_y = player.Position.y;

            // The head search covers the 3 by 3 cells around the head's cell, clamped at the grid
            // edge; a head at (0.4, 50.6) scans x 0 to 1 and y 49 to 51.
            int minX1 = Mathf.Clamp((int)p_x - 1, 0, resolution - 1);
            int maxX1 = Mathf.Clamp((int)p_x + 1, 0, resolution - 1);
            int minY1 = Mathf.Clamp((int)p_y - 1, 0, resolution - 1);
            int maxY1 = Mathf.Clamp((int)p_y + 1, 0, resolution - 1);

            for(int x = minX1; x <= maxX1; x++){
                for(int y = minY1; y <= maxY1; y++){

                    List<GameObj> ev_obj = map[y*resolution + x];
                    for(int e = 0; e < ev_obj.Count; e++){

                        GameObj evObj = ev_obj[e];

                        float di_x = evObj.position.x - p_x;
                        float di_y = evObj.position.y - p_y;

                        float distance_1 = (player.bodyScale + evObj.scale)/2;

                        if(di_x*di_x + di_y*di_y < distance_1*distance_1){
                            
                            // Only the human player's pickups are reported to XpManager; every
                            // player still earns experience below.
                            if(player.IsPlayer()){
                                XpManager.instance.AddEatableMass();
                            }

                            // Dead mass is worth 0.15 experience and leaves play: its object goes
                            // back to the pool and the item drops out of both deadMasess and its
                            // bucket.
                            if(evObj.isDeadMass){

                                float x_ = Mathf.Clamp(evObj.position.x, 0, resolution - 1);
                                float y_ = Mathf.Clamp(evObj.position.y, 0, resolution - 1);
                                player.EarnExp(0.15f);

                                PoolManager.instance.AddDeadMassesToPool(evObj.gameobject);
                                // After removing from the bucket, e is stepped back so the next
                                // element in that bucket is not skipped.
                                deadMasess.Remove(evObj);
                                map[(int)y_*resolution + (int)x_].Remove(evObj); e--;

                            } else {
                                // Food is worth 0.4 experience, more than dead mass.
                                player.EarnExp(0.4f);

                                // Food is never destroyed. It respawns elsewhere and moves to the
                                // bucket of its new cell, so e is stepped back here too.
                                evObj.position = new Vector2(UnityEngine.Random.Range(1, resolution - 1), UnityEngine.Random.Range(1, resolution - 1));
                                ev_obj.RemoveAt(e); e--;
                                map[(int)evObj.position.y*resolution + (int)evObj.position.x].Add(evObj);
                            }
                        }
                    }
                }
            }

            //Trail - static
            float t_x = player.GetTrailPosition().x;
            float t_y = player.GetTrailPosition().y;            
            float trailS = player.trailScale;

            // The trail search widens with trail size: half the trailScale, truncated, is added on
            // each side, so trailScale 3 at x 10.7 scans x 8 to 12, five cells instead of three.
            int minX2 = Mathf.Clamp((int)t_x - 1 - (int)(trailS/2), 0, resolution - 1);
            int maxX2 = Mathf.Clamp((int)t_x + 1 + (int)(trailS/2), 0, resolution - 1);
            int minY2 = Mathf.Clamp((int)t_y - 1 - (int)(trailS/2), 0, resolution - 1);
            int maxY2 = Mathf.Clamp((int)t_y + 1 + (int)(trailS/2), 0, resolution - 1);
            for(int x = minX2; x <= maxX2; x++){
                for(int y = minY2; y <= maxY2; y++){

                    List<GameObj> ev_obj =  map[y*resolution + x];
                    for(int e = 0; e < ev_obj.Count; e++){

                        GameObj evObj = ev_obj[e];

                        float di_t_x = evObj.position.x - t_x;
                        float di_t_y = evObj.position.y - t_y;

                        float distance_2 = (trailS + evObj.scale)/2;

                        if(di_t_x*di_t_x + di_t_y*di_t_y < distance_2*distance_2){

                            if(player.IsPlayer()){
                                XpManager.instance.AddEatableMass();
                            }

                            // Same handling as the head pass: dead mass earns 0.15 and is pooled
                            // and unlisted, food earns 0.4 and moves to a random cell and its
                            // bucket, with e stepped back after each removal.
                            if(evObj.isDeadMass){

                                float x_ = Mathf.Clamp(evObj.position.x, 0, resolution - 1);
                                float y_ = Mathf.Clamp(evObj.position.y, 0, resolution - 1);

                                player.EarnExp(0.15f);

                                PoolManager.instance.AddDeadMassesToPool(evObj.gameobject);
                                deadMasess.Remove(evObj);
                                map[(int)y_*resolution + (int)x_].Remove(evObj); e--;

                            } else {
                                player.EarnExp(0.4f);

                                evObj.position = new Vector2(UnityEngine.Random.Range(1, resolution - 1), UnityEngine.Random.Range(1, resolution - 1));
                                ev_obj.RemoveAt(e); e--;
                                map[(int)evObj.position.y*resolution + (int)evObj.position.x].Add(evObj);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A linear scan over all dead mass with no grid lookup. A hit removes the item from deadMasess
    /// and from its map bucket.
    /// </summary>
    public void CheckPlayerDeadMassCollisions(List<Player> players){

        for(int i = 0; i < players.Count; i++){

            Player player = players[i];
            if(player.isDead){
                continue;
            }

            float p_x = player.Position.x;
            float p_y = player.Position.y;

            float t_x = player.GetTrailPosition().x;
            float t_y = player.GetTrailPosition().y;


            // The head is tested first; if it eats the item, the trail test is skipped, since the
            // item is already gone and j has been stepped back.
            for(int j = 0; j < deadMasess.Count; j++){

                bool otherEarned = false;

                GameObj deadMass = deadMasess[j];

                float di_p_x = p_x - deadMass.position.x;
                float di_p_y = p_y - deadMass.position.y;

                float distance = (player.bodyScale + deadMass.scale)/2;
                if(di_p_x*di_p_x + di_p_y*di_p_y < distance*distance){
                    otherEarned = true;
                    player.EarnExp(0.15f);
                    PoolManager.instance.AddDeadMassesToPool(deadMass.gameobject);
                    // The bucket index is clamped to the grid, since DeadMass.MyUpdate does not
                    // bound positions.
                    map[(int)Mathf.Clamp(deadMass.position.y, 0, resolution - 1)*resolution
                        + (int)Mathf.Clamp(deadMass.position.x, 0, resolution - 1)].Remove(deadMass);
                    deadMasess.RemoveAt(j); j--;
                }

                if(otherEarned){
                    continue;
                }

                di_p_x = t_x - deadMass.position.x;
                di_p_y = t_y - deadMass.position.y;

                distance = (player.trailScale + deadMass.scale)/2;
                if(di_p_x*di_p_x + di_p_y*di_p_y < distance*distance){
                    player.EarnExp(0.15f);
                    PoolManager.instance.AddDeadMassesToPool(deadMass.gameobject);
                    map[(int)Mathf.Clamp(deadMass.position.y, 0, resolution - 1)*resolution
                        + (int)Mathf.Clamp(deadMass.position.x, 0, resolution - 1)].Remove(deadMass);
                    deadMasess.RemoveAt(j); j--;
                }
            }
        }
    }

    /// <summary>
    /// Linear scan over all food for each living player, head first and then trail; eaten food
    /// stays in eatables, so j is never stepped back.
    /// </summary>
    public void CheckPlayerEatableCollisions(List<Player> players){

        for(int i = 0; i < players.Count; i++){

            Player player = players[i];
            if(player.isDead){
                continue;
            }

            float p_x = player.Position.x;
            float p_y = player.Position.y;

            float t_x = player.GetTrailPosition().x;
            float t_y = player.GetTrailPosition().y;


            for(int j = 0; j < eatables.Count; j++){

                bool otherEarned = false;

                GameObj eatable = eatables[j];

                float di_p_x = p_x - eatable.position.x;
                float di_p_y = p_y - eatable.position.y;


                float distance = (player.bodyScale + eatable.scale)/2;
                if(di_p_x*di_p_x + di_p_y*di_p_y < distance*distance){
                    otherEarned = true;
                    player.EarnExp(0.4f);
                    // Food in eatables comes from Start as Eatable objects, whose updates keep
                    // positions within 0.5 to 99.5, so this unclamped index stays inside the grid.
                    map[(int)eatable.position.y*resolution + (int)eatable.position.x].Remove(eatable);
                    eatable.position = new Vector2(UnityEngine.Random.Range(1, resolution - 1), UnityEngine.Random.Range(1, resolution - 1));
                    map[(int)eatable.position.y*resolution + (int)eatable.position.x].Add(eatable);
                }

                // After the head eats, the food has already moved away, so the trail test is
                // skipped for it.
                if(otherEarned){
                    continue;
                }

                di_p_x = t_x - eatable.position.x;
                di_p_y = t_y - eatable.position.y;
                
                distance = (player.trailScale + eatable.scale)/2;
                if(di_p_x*di_p_x + di_p_y*di_p_y < distance*distance){
                    player.EarnExp(0.4f);
                    map[(int)eatable.position.y*resolution + (int)eatable.position.x].Remove(eatable);
                    eatable.position = new Vector2(UnityEngine.Random.Range(1, resolution - 1), UnityEngine.Random.Range(1, resolution - 1));
                    map[(int)eatable.position.y*resolution + (int)eatable.position.x].Add(eatable);
                }
            }
        }
    }


    /// <summary>
    /// Registers dead mass after a one-second delay; until then the items are in neither deadMasess
    /// nor the grid, so no check here can eat them.
    /// </summary>
    public void AddDeadMasses(List<GameObj> newDeadMasss){
        StartCoroutine(AddDeadMassesAfterTime(newDeadMasss));
    }

    private IEnumerator AddDeadMassesAfterTime(List<GameObj> newDeadMasss){

        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(1f);
        for(int i = 0; i < newDeadMasss.Count; i++){
            GameObj deadMass = newDeadMasss[i];
            deadMasess.Add(deadMass);
            // Precondition: the positions handed in lie inside the grid, as this index is not
            // clamped.
            map[(int)deadMass.position.y*resolution + (int)deadMass.position.x].Add(deadMass);
        }
    }

    /// <summary>
    /// Moves every item one step and keeps the grid consistent: the cell before and after MyUpdate
    /// are compared, both clamped to the grid, and the item changes bucket only when its cell
    /// changed; food moves on every call, dead mass on every third.
    /// </summary>
    public void GameObjUpdate(){
        for(int i = 0; i < eatables.Count; i++){
            GameObj ev_obj = eatables[i];

            int lastX = (int)ev_obj.position.x;
            int lastY = (int)ev_obj.position.y;

            ev_obj.MyUpdate();

            int xFirst = (int)ev_obj.position.x;
            int yFirst = (int)ev_obj.position.y;
            
            xFirst = Mathf.Clamp(xFirst, 0, resolution - 1);
            yFirst = Mathf.Clamp(yFirst, 0, resolution - 1);

            lastX = Mathf.Clamp(lastX, 0, resolution - 1);
            lastY = Mathf.Clamp(lastY, 0, resolution - 1);

            // For example, food drifting from x 4.96 to 5.05 changes cell from 4 to 5 and moves
            // from bucket y*100 + 4 to y*100 + 5.
            if(lastX != xFirst || lastY != yFirst){
                map[lastY*resolution + lastX].Remove(ev_obj);
                map[yFirst*resolution + xFirst].Add(ev_obj);
            }
        }


        // The counter runs 1, 2, 3; on the third call dead mass moves and the counter resets to 0,
        // so the dead-mass timers in DeadMass.MyUpdate advance by only one call's deltaTime out of
        // three.
        counter++;

        if(counter < 3){
            return;
        }

        for(int i = 0; i < deadMasess.Count; i++){

            GameObj deadMass = deadMasess[i];

            int lastX = (int)deadMass.position.x;
            int lastY = (int)deadMass.position.y;

            deadMass.MyUpdate();

            int xFirst = (int)deadMass.position.x;
            int yFirst = (int)deadMass.position.y;

            xFirst = Mathf.Clamp(xFirst, 0, resolution - 1);
            yFirst = Mathf.Clamp(yFirst, 0, resolution - 1);

            lastX = Mathf.Clamp(lastX, 0, resolution - 1);
            lastY = Mathf.Clamp(lastY, 0, resolution - 1);

            if(lastX != xFirst || lastY != yFirst){
                map[lastY*resolution + lastX].Remove(deadMass);
                map[yFirst*resolution + xFirst].Add(deadMass);
            }
        }

        counter = 0;
    }


    /// <summary>
    /// Spawns count pooled dead-mass items at one point, all sharing direction dir at speed 0.03
    /// with a 10-second timer before their own random wandering starts; unlike AddDeadMasses they
    /// are edible at once.
    /// </summary>
    public void AddNewlyCreatedMass(Vector2 pos, Vector2 dir, int count){

        for(int i = 0; i < count; i++){

            GameObject newMass = PoolManager.instance.SpawnDeadMass();
            GameObj new_obj = new DeadMass(true);
            new_obj.transform = newMass.transform;
            new_obj.scale = 0.2f;
            new_obj.position = pos;
            new_obj.animVector = dir;
            new_obj.speed = 0.03f;
            new_obj.animTime = 10f;
            deadMasess.Add(new_obj);
            map[(int)new_obj.position.y*resolution + (int)new_obj.position.x].Add(new_obj);

        }
    }

    /// <summary>
    /// Appends to the caller's list every dead-mass item in the square of cells within range of the
    /// position, 11 by 11 cells for the default range 5; food is left out, and the list is not
    /// cleared first, so callers clear it themselves.
    /// </summary>
    public void GetNearObjects(Vector2 position, List<GameObj> bullets, int range = 5){

        float x = position.x;
        float y = position.y;

        int minX = Mathf.Clamp((int)x - range, 0, resolution - 1);
        int maxX = Mathf.Clamp((int)x + range, 0, resolution - 1);
        int minY = Mathf.Clamp((int)y - range, 0, resolution - 1);
        int maxY = Mathf.Clamp((int)y + range, 0, resolution - 1);

        for(int _x = minX; _x <= maxX; _x++){
            for(int _y = minY; _y <= maxY; _y++){
                
                List<GameObj> ev_obj = map[_y*resolution + _x];
                for(int i = 0; i < ev_obj.Count; i++){

                    if(ev_obj[i].isDeadMass){
                        bullets.Add(ev_obj[i]);
                    }
                }

            }
        }
    }
}
