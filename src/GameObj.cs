/*
 * Holds a drawable object's logical scale and position and mirrors each onto its transform once
 * one is attached; values set before that are only stored. Assigning transform also caches the
 * game object and its sprite renderer. MyUpdate is an empty hook for subclasses to override.
 */
using UnityEngine;

public class GameObj
{
    public SpriteRenderer sprite;
    public GameObject gameobject;
    private Transform _transform;

    public float speed = 0.02f;
    public Vector2 animVector;
    public float animTime;
    private float _scale;
    private Vector2 _position;
    public bool isDeadMass;

    public GameObj(bool isDeadMass)
    {
        this.isDeadMass = isDeadMass;
    }

    public Transform transform
    {
        get
        {
            return _transform;
        }
        set
        {
            _transform = value;
            gameobject = _transform.gameObject;
            sprite = _transform.GetComponent<SpriteRenderer>();
        }
    }

    public float scale
    {
        get
        {
            return _scale;
        }
        set
        {
            _scale = value;
            if (transform != null)
            {
                // Scale is applied evenly on all three axes, so 0.5 halves width, height and
                // depth.
                transform.localScale = Vector3.one * _scale;
            }
        }
    }

    public Vector2 position
    {
        get
        {
            return _position;
        }
        set
        {
            _position = value;
            if (transform != null)
            {
                transform.position = _position;
            }
        }
    }
    public virtual void MyUpdate()
    {

    }
}
