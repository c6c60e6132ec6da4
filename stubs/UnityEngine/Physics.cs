// Stand-in for the Unity engine: plain physics. Bodies move by their velocity and steered wheels turn
// them (Host steps them), rays hit a flat ground plane at y = 0, and colliders are boxes that send
// trigger and collision messages when they begin to overlap; the host can send those too.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float drag { get; set; }
		public float mass { get; set; } = 1;
		public bool isKinematic { get; set; }
		public Vector3 centerOfMass { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			if (!isKinematic)
				velocity += force / mass * Time.deltaTime;
		}

		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float distance) => Physics.Raycast(position, direction, out hitInfo, distance);
	}

	// A box centred on its object, its size in world axes.
	public class Collider : Component
	{
		public bool isTrigger { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class WheelCollider : Collider
	{
		public float motorTorque { get; set; }
		public float steerAngle { get; set; }
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		public Vector3 center { get; set; }
		public bool isGrounded { get; set; } = true;
		public float rpm { get; internal set; }

		public bool GetGroundHit(out WheelHit hit)
		{
			var p = transform.TransformPoint(center);
			hit = new WheelHit { point = new Vector3(p.x, 0, p.z) };
			return isGrounded;
		}
	}

	// Only declared by the game (a field it never uses).
	public struct WheelFrictionCurve
	{
	}

	public struct WheelHit
	{
		public Vector3 point { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		// Hits the ground plane y = 0 when the ray goes down and reaches it within distance.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask = -5)
		{
			hitInfo = default;
			var d = direction.normalized;
			if (d.y >= 0 || origin.y < 0)
				return false;
			float along = origin.y / -d.y;
			if (along > distance)
				return false;
			hitInfo = new RaycastHit { point = origin + d * along, normal = Vector3.up, distance = along };
			return true;
		}
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public struct LayerMask
	{
		// A fixed index per name (8..31), the same on every run.
		public static int NameToLayer(string layerName)
		{
			uint hash = 0;
			foreach (char c in layerName)
				hash = hash * 31 + c;
			return 8 + (int)(hash % 24);
		}
	}

	public static class Gizmos
	{
		// Editor only: draws nothing here.
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
