// Stand-in for the Unity engine (UnityEngine): a simple physics step (gravity, velocity, explosion
// force, collision enter on first touch between axis-aligned boxes), renderers that only keep their
// state, and an orthographic camera's rays. No bouncing, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public class Collider : Behaviour
	{
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!bounds.IntersectRay(ray, out float distance) || distance > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>Axis-aligned: follows position and scale, not rotation.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public float mass = 1f;
		public bool detectCollisions = true;

		/// <summary>
		/// Divides by mass, where Unity's AddTorque in its default Force mode divides by the
		/// inertia tensor. So the spin here does not depend on the body's shape.
		/// </summary>
		public void AddTorque(float x, float y, float z) => angularVelocity += new Vector3(x, y, z) * (Physics.FixedTime / mass);

		/// <summary>Pushes away from the explosion point (moved down by upwardsModifier), fading to
		/// nothing at the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 away = transform.position - explosionPosition;
			if (explosionRadius > 0f && away.magnitude > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - away.magnitude / explosionRadius : 1f;
			Vector3 direction = (away + Vector3.up * upwardsModifier).normalized;
			if (direction == Vector3.zero) direction = Vector3.up;
			Vector3 change = direction * (explosionForce * falloff);
			switch (mode)
			{
				case ForceMode.Force: velocity += change * (Physics.FixedTime / mass); break;
				case ForceMode.Acceleration: velocity += change * Physics.FixedTime; break;
				case ForceMode.Impulse: velocity += change / mass; break;
				default: velocity += change; break;
			}
		}
	}

	public static class Physics
	{
		internal const float FixedTime = 0.02f;
		internal static readonly HashSet<(int, int)> Contacts = new HashSet<(int, int)>();

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		private static IEnumerable<Collider> LiveColliders()
		{
			return Engine.Objects.Where(o => o.activeInHierarchy)
				.SelectMany(o => o.components.OfType<Collider>())
				.Where(c => c.enabled && !c.destroyed).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return LiveColliders().Where(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		/// <summary>Moves every rigidbody, then reports each pair of colliders that has just started
		/// touching to both objects' OnCollisionEnter.</summary>
		internal static void Step(float deltaTime)
		{
			if (deltaTime <= 0f) return;
			Rigidbody[] bodies = Engine.Objects.Where(o => o.activeInHierarchy)
				.SelectMany(o => o.components.OfType<Rigidbody>()).ToArray();
			foreach (Rigidbody body in bodies)
			{
				if (body.useGravity) body.velocity += gravity * deltaTime;
				body.transform.position += body.velocity * deltaTime;
				if (body.angularVelocity != Vector3.zero)
				{
					body.transform.Rotate(body.angularVelocity.normalized, body.angularVelocity.magnitude * Mathf.Rad2Deg * deltaTime);
				}
			}

			Collider[] colliders = LiveColliders().ToArray();
			HashSet<(int, int)> touching = new HashSet<(int, int)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			foreach (Rigidbody body in bodies.Where(b => b.detectCollisions))
			{
				foreach (Collider mine in colliders.Where(c => c.gameObject == body.gameObject))
				{
					foreach (Collider other in colliders.Where(c => c.gameObject != body.gameObject))
					{
						if (!mine.bounds.Intersects(other.bounds)) continue;
						(int, int) key = mine.id < other.id ? (mine.id, other.id) : (other.id, mine.id);
						if (touching.Add(key) && !Contacts.Contains(key)) entered.Add((mine, other));
					}
				}
			}
			Contacts.Clear();
			Contacts.UnionWith(touching);

			foreach ((Collider a, Collider b) in entered)
			{
				Bounds ab = a.bounds, bb = b.bounds;
				Vector3 point = (Vector3.Max(ab.min, bb.min) + Vector3.Min(ab.max, bb.max)) * 0.5f;
				SendCollision(a, b, point);
				SendCollision(b, a, point);
			}
		}

		private static void SendCollision(Collider to, Collider other, Vector3 point)
		{
			if (to.destroyed || other.destroyed) return;
			Collision collision = new Collision { collider = other, contacts = new[] { new ContactPoint { point = point } } };
			foreach (Component c in to.gameObject.components.ToArray()) Engine.Send(c, "OnCollisionEnter", collision);
		}
	}

	public class Renderer : Behaviour
	{
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		/// <summary>
		/// Returns a new Shader for any name, never null. Unity returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}
	}

	/// <summary>Keeps its points, widths and colours.</summary>
	public class LineRenderer : Renderer
	{
		public Material material;
		public float startWidth;
		public float endWidth;
		public Color startColor;
		public Color endColor;
		public Vector3[] positions = new Vector3[0];

		public int positionCount => positions.Length;

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		public void SetVertexCount(int count) => Array.Resize(ref positions, count);
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	/// <summary>Orthographic, looking down +z.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public float aspect => (float)Screen.width / Screen.height;

		/// <summary>
		/// Picks the first enabled camera on any active object. Unity's Camera.main is the enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main => Engine.Objects.Where(o => o.activeInHierarchy)
			.SelectMany(o => o.components.OfType<Camera>()).FirstOrDefault(c => c.enabled && !c.destroyed);

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 p = transform.position;
			float x = p.x + (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
			float y = p.y + (position.y / Screen.height * 2f - 1f) * orthographicSize;
			return new Ray(new Vector3(x, y, p.z), Vector3.forward);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			float x = ((position.x - p.x) / (orthographicSize * aspect) + 1f) / 2f * Screen.width;
			float y = ((position.y - p.y) / orthographicSize + 1f) / 2f * Screen.height;
			return new Vector3(x, y, position.z - p.z);
		}
	}
}
