/*
 * Draws a wobbling ring through the LineRenderer on this object. Start builds 40 points on a
 * circle, and gives each point a sideways direction, frequency and amplitude. Update moves each
 * point along its direction by a sine wave and closes the loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shield : MonoBehaviour {

    List<Vector3> mStartPositions = new List<Vector3>();
    List<float> mFrequencies = new List<float>();
    List<float> mAmplitudes = new List<float>();
    List<Vector3> mDirections = new List<Vector3>();
    
    float mTimer;
    
    void Start() 
    {
        int count = 40;
        
        float angleBetween = 360.0f / count;
        
        float radius = 20.0f;
        
        for (int i = 0; i < count; i++)
        {
            float angle = i * angleBetween * Mathf.Deg2Rad;
            
            // The random z is scaled by the radius as well, so each point sits between 20 and 100
            // units deep.
            Vector3 p = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), Random.Range(1.0f, 5.0f));
            
            mStartPositions.Add(p * radius);
            
            // The direction is normalized while z is still set, then z is zeroed, so its flat
            // length is below 1.
            Vector3 direction = p.normalized;
            
            direction *= Random.Range(0, 2) == 0 ? 1 : -1;
            
            direction.z = 0;
            
            mDirections.Add(direction);
          
            mFrequencies.Add(Random.Range(1.0f, 5.0f)); 
            mAmplitudes.Add(Random.Range(0.0f, 1.0f));

        }
	}
	
	// Update is called once per frame
	void Update () 
    {
		mTimer += Time.deltaTime;
        
        
        
        LineRenderer renderer = GetComponent<LineRenderer>();
        
        // One extra vertex repeats point 0, so the line closes into a ring.
        renderer.SetVertexCount(mStartPositions.Count + 1);

        for (int i = 0; i < mStartPositions.Count; i++)
        {
            renderer.SetPosition(i, transform.position + 
                mStartPositions[i] + 
                mDirections[i] * Mathf.Sin(mTimer * mFrequencies[i]) * mAmplitudes[i]);
        }
        
        renderer.SetPosition(mStartPositions.Count, transform.position + 
            mStartPositions[0] + 
            mDirections[0] * Mathf.Sin(mTimer * mFrequencies[0]) * mAmplitudes[0]);
	}
}
