/*
 * Moves the chain root rightward at 20 units per second each physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallAndChain : MonoBehaviour {

    public GameObject chainRoot;

    void FixedUpdate()
    {
        chainRoot.transform.position += Vector3.right * Time.fixedDeltaTime * 20f;
    }
}
