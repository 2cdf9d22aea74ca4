/*
 * Moves the object each physics step by direction times speed per second, so the length of
 * direction scales the speed.
 */
using UnityEngine;

public class ConstantTranslation : MonoBehaviour {

    #region Inspector
    public Vector3 direction;
    public float   speed;
    #endregion

    void FixedUpdate() {
        transform.position += direction * speed * Time.fixedDeltaTime;
    }
}
