/*
 * Spins the object about its z axis by speed degrees per second.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour {

    public float speed;

    void Update() {
        transform.Rotate(new Vector3(0.0f, 0.0f, speed * Time.deltaTime));
    }
}
