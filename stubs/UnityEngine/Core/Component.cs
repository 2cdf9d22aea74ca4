// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and the script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Component : Object {
	internal GameObject mGameObject;
	internal bool mAwoken, mLive, mStarted, mStartQueued;

	public Component() { mGameObject = GameObject.sConstructing; }

	public GameObject gameObject { get { return mGameObject; } }
	public Transform transform { get { return mGameObject.mTransform; } }
	public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
	internal override string GetName() { return mGameObject.mName; }
	internal override void SetName(string value) { mGameObject.mName = value; }
	internal virtual bool IsEnabledForMessages() { return true; }

	public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
	public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
	public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { mGameObject.GetComponentsInChildren<T>(includeInactive, result); }
	public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) {
		mGameObject.SendMessageUpwards(methodName, value, options);
	}
}

public class Behaviour : Component {
	internal bool mEnabled = true;

	public bool enabled {
		get { return mEnabled; }
		set {
			if (mEnabled == value) return;
			mEnabled = value;
			if (mDestroyed || !mAwoken) return;
			if (value) { if (mGameObject.mActiveInHierarchy) PlayerLoop.Activate(this); }
			else PlayerLoop.Deactivate(this);
		}
	}
	public bool isActiveAndEnabled { get { return mEnabled && mGameObject.mActiveInHierarchy; } }
	internal override bool IsEnabledForMessages() { return mEnabled; }
}

public class MonoBehaviour : Behaviour {
	public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time); }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute {
	public Type m_Type0, m_Type1, m_Type2;
	public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) {
		m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3;
	}
}

}
