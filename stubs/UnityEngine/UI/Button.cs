// Stand-in for UnityEngine.UI.Button: an interactable flag and the onClick event (Host.Press invokes it).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {

public class Button : MonoBehaviour {
	[Serializable]
	public class ButtonClickedEvent : UnityEvent { }

	public bool interactable = true;
	public ButtonClickedEvent onClick = new ButtonClickedEvent();
}

}
