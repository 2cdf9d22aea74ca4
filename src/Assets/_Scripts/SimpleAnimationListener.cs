/*
 * Passes an animation event's string up the hierarchy without needing a receiver.
 */
using UnityEngine;

public class SimpleAnimationListener : MonoBehaviour
{
	public void OnAnimationFinished(string str) 
    {
        SendMessageUpwards("OnChildAnimationFinished", str, SendMessageOptions.DontRequireReceiver);    
	}
}
