// Stand-in for UnityEngine.Rigidbody and ForceMode: a body moved by Physics.Simulate each fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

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

	public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
		if (isKinematic) return;
		switch (mode) {
			case ForceMode.Force: mForce += force; break;
			case ForceMode.Acceleration: mForce += force * mass; break;
			case ForceMode.Impulse: velocity += force / mass; break;
			case ForceMode.VelocityChange: velocity += force; break;
		}
	}

	public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
		if (isKinematic) return;
		switch (mode) {
			case ForceMode.Force: mTorque += torque; break;
			case ForceMode.Acceleration: mTorque += torque * mass; break;
			case ForceMode.Impulse: angularVelocity += torque / mass; break;
			case ForceMode.VelocityChange: angularVelocity += torque; break;
		}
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
		if (angularVelocity.z != 0f) transform.rotation = Quaternion.AngleAxis(angularVelocity.z * dt * Mathf.Rad2Deg, Vector3.forward) * transform.rotation;
	}
}

}
