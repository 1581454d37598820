/*
 * On each collision, spawns one mass mirrored through the object's start position, away from the
 * first contact point.
 */
using UnityEngine;

public class VirusControl : MonoBehaviour {

    Vector2 point;

    // Use this for initialization
    void Start()
    {
        point = transform.position;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Contact at (11, 10) with point (10, 10) gives des (-1, 0) and a mass at (9, 10).
        Vector2 des = point - collision.contacts[0].point;
        CollisionSystem.instance.AddNewlyCreatedMass(point + des, des, 1);
    }
}
