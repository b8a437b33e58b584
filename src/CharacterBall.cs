/*
 * Relays 2D trigger and collision events from a child collider to the Character on its parent,
 * each kind gated by its own flag.
 */
using UnityEngine;

public class CharacterBall : MonoBehaviour {

    public bool UseCollision = false;
    public bool UseTrigger = false;
    public bool UseFoot = false;

    public Character character;

    public void Start()
    {
        character = transform.parent.GetComponent<Character>();
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if(UseTrigger)
        {
            character.OnTriggerEnterInBall(collider);
        }
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (UseCollision)
        {
            character.OnCollisionEnter2D(collision);
        }
    }
    
    public void OnCollisionStay2D(Collision2D collision)
    {
        // Stay events are forwarded when UseFoot is false, the reverse of the other two flags.
        if (!UseFoot)
        {
            character.OnCollisionStay2D(collision);
        }
    }
    

}
