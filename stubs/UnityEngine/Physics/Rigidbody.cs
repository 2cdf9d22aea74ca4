// Stand-in for UnityEngine.Rigidbody: a body moved by Physics.Simulate each fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class Rigidbody : Component {
	public float mass = 1f;
	public float drag = 0f;
	public float angularDrag = 0.05f;
	public bool useGravity = true;
	public bool isKinematic = false;
	public float maxAngularVelocity = 7f;
	[NonSerialized] public Vector3 velocity;
	[NonSerialized] public Vector3 angularVelocity;
	[NonSerialized] Vector3 mForce, mTorque;

	internal static List<Rigidbody> all = new List<Rigidbody>();

	public Rigidbody() { all.Add(this); }

	public Vector3 position { get { return transform.position; } set { transform.position = value; } }

	public void AddForce(Vector3 force) {
		if (!isKinematic) mForce += force;
	}

	public void AddTorque(Vector3 torque) {
		if (!isKinematic) mTorque += torque;
	}

	internal void Integrate(float dt) {
		Vector3 f = mForce, t = mTorque;
		mForce = mTorque = Vector3.zero;
		if (isKinematic) return;
		if (useGravity) velocity += Physics.gravity * dt;
		velocity += f / mass * dt;
		velocity *= 1f / (1f + drag * dt);
		angularVelocity += t / mass * dt;
		angularVelocity *= 1f / (1f + angularDrag * dt);
		if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
		if (velocity != Vector3.zero) transform.position += velocity * dt;
		// Only the z part of angularVelocity turns the body here; Unity rotates it about the full
		// angular velocity vector.
		if (angularVelocity.z != 0f) transform.rotation = Quaternion.AngleAxis(angularVelocity.z * dt * Mathf.Rad2Deg, Vector3.forward) * transform.rotation;
	}
}

}
