/*
 * Forwards collisions on this body part to the assigned Sandworm's handler.
 */
using UnityEngine;

public class SandwormBodyCollider : MonoBehaviour 
{
    public Sandworm sandworm;

    void OnCollisionEnter(Collision collision) 
    {
        sandworm.OnCollisionEnter(collision);
    }
}
