// Stand-in for UnityEngine's Physics, Collider and RaycastHit (the engine is not rebuilt): only the members the
// game calls. Each collider is a sphere of its radius round its transform's position.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] float m_Radius = 0.5f;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		// Every layer but Ignore Raycast.
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		// Every active collider in the loaded scenes that the ray enters within maxDistance, nearest first.
		// As in Unity, a collider that holds the origin is not hit.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 m = origin - c.transform.position;
				float b = Vector3.Dot(m, d), cc = m.sqrMagnitude - c.radius * c.radius;
				if (cc <= 0 || b > 0 || b * b - cc < 0) continue;
				float t = -b - Mathf.Sqrt(b * b - cc);
				if (t > maxDistance) continue;
				hits.Add(new RaycastHit { collider = c, distance = t });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}
	}
}
