// Stand-in for UnityEngine.Animator: named states with a length; the first plays on enable, an end event is sent as a message.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class Animator : Behaviour {
	class State { public string name; public float length; public bool loop; public string endEvent; public object endEventParameter; }

	public float speed = 1f;
	List<State> m_States = new List<State>();
	[NonSerialized] State mCurrent;
	[NonSerialized] float mTime;
	[NonSerialized] bool mEnded;

	/// <summary>
	/// States are added from code here, whereas a Unity Animator takes its states from its
	/// controller asset.
	/// </summary>
	public void AddState(string name, float length, bool loop = false, string endEvent = null, object endEventParameter = null) {
		m_States.Add(new State { name = name, length = length, loop = loop, endEvent = endEvent, endEventParameter = endEventParameter });
	}

	public void Play(string stateName) {
		State s = m_States.Find(x => x.name == stateName);
		if (s == null) { Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName); return; }
		if (s == mCurrent) return;
		Enter(s);
	}

	void Enter(State s) {
		mCurrent = s;
		mTime = 0f;
		mEnded = false;
	}

	void OnEnable() {
		if (m_States.Count > 0) Enter(m_States[0]);
	}

	void Update() {
		if (mCurrent == null || mEnded) return;
		mTime += Time.deltaTime * speed;
		if (mTime < mCurrent.length) return;
		State s = mCurrent;
		if (s.loop && s.length > 0f) mTime %= s.length;
		else { mTime = s.length; mEnded = true; }
		if (s.endEvent != null) gameObject.SendMessage(s.endEvent, s.endEventParameter, SendMessageOptions.DontRequireReceiver);
	}
}

}
