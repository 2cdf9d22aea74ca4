/*
 * Sets this object's position to the main camera's position times parallaxRate, after the frame's
 * updates.
 */
using UnityEngine;

public class ParallaxCamera : MonoBehaviour
{
	public float parallaxRate;

	void LateUpdate()
	{
		Vector3 pos = Camera.main.transform.position;
		pos *= parallaxRate;
		transform.position = pos;
	}
}
