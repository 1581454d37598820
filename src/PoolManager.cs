/*
 * Recycles pickup objects on a stack. Start creates 500 and parks them far outside the 0 to 99
 * play area; SpawnDeadMass pops one, or instantiates a new one when the stack is empty;
 * AddDeadMassesToPool parks a returned one and pushes it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour {

    public static PoolManager instance;

    public Stack<GameObject> deadMasses;

    public GameObject deadmassPrefab;

	// Use this for initialization
	void Awake () {
        instance = this;
	}

    void Start()
    {
        // 1000 is only the starting capacity; the stack grows if more are returned.
        deadMasses = new Stack<GameObject>(1000);

        for (int i = 0; i < 500; i++)
        {
            deadMasses.Push(Instantiate(deadmassPrefab, new Vector2(-1200f, -1000), Quaternion.identity));
        }
    }
	
	public GameObject SpawnDeadMass()
    {
        if (deadMasses.Count > 0)
        {
            return deadMasses.Pop();
        }
        return Instantiate(deadmassPrefab, new Vector2(-1000f, -1000), Quaternion.identity);
    }

    public void AddDeadMassesToPool(GameObject go)
    {
        go.transform.position = new Vector2(-1200, -1000);
        deadMasses.Push(go);
    }
}
