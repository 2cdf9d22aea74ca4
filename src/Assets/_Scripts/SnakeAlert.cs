/*
 * Animates the snake warning icon. A warning that is not imminent bobs up and down, and an
 * imminent one shakes with a random tilt each frame. The timer and tilt reset each time the alert
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnakeAlert : MonoBehaviour {

    public bool imminent { get; set; }
    
    public Image image;
    
    Vector3 mStartPosition;
    float mTimer = 0;
    
    void OnEnable()
    {
        mTimer = 0;
        image.transform.localRotation = Quaternion.Euler(0, 0, 0);
    }
    
	void Update () 
    {
        mTimer += Time.deltaTime;
        
        if (imminent)
        {
            // shake
            float angle = Random.Range(-10.0f, 10.0f);
            image.transform.localRotation = Quaternion.Euler(0, 0, angle);
        }
        else
        {
            // sine wave transitions
            float diff = Mathf.Sin(mTimer * 15.0f);
            // The sine from −1 to 1 is mapped to 0 to 25 units of height. At a rate of 15 one bob
            // lasts about 0.42 s.
            diff = (diff + 1) / 2;
            diff *= 25.0f;
            image.transform.localPosition = Vector3.up * diff;
        }
    }
}
