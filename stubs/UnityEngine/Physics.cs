// Stand-in for the Unity engine's 2D colliders. A collider has a shape (given by the host: a box's
// size, a circle's radius, a polygon's points) placed by its transform; the host loop compares the
// shapes after each fixed step and sends the trigger and collision messages. Nothing is pushed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		internal abstract Vector2[] LocalShape();

		/// <summary>The shape's corners in world space: offset, then scale, turn and position.</summary>
		internal Vector2[] WorldShape()
		{
			Vector2[] local = LocalShape();
			Vector3 s = transform.lossyScale;
			Vector3 p = transform.position;
			float a = transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
			float ca = (float)Math.Cos(a), sa = (float)Math.Sin(a);
			Vector2[] w = new Vector2[local.Length];
			for (int i = 0; i < local.Length; i++)
			{
				float x = (local[i].x + offset.x) * s.x;
				float y = (local[i].y + offset.y) * s.y;
				w[i] = new Vector2(p.x + x * ca - y * sa, p.y + x * sa + y * ca);
			}
			return w;
		}

		public bool OverlapPoint(Vector2 point)
		{
			Vector2[] w = WorldShape();
			return w.Length > 2 && Physics2D.Inside(point, w);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal override Vector2[] LocalShape()
		{
			float hx = size.x / 2f, hy = size.y / 2f;
			return new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) };
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Vector2[] LocalShape()
		{
			Vector2[] pts = new Vector2[16];
			for (int i = 0; i < 16; i++)
			{
				double a = i * Math.PI / 8;
				pts[i] = new Vector2((float)Math.Cos(a) * radius, (float)Math.Sin(a) * radius);
			}
			return pts;
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

		internal override Vector2[] LocalShape() { return points; }
	}

	/// <summary>A merged outline; the host gives its points as for a polygon.</summary>
	public class CompositeCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];

		internal override Vector2[] LocalShape() { return points; }
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Collider2D otherCollider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics2D
	{
		/// <summary>Whether two outlines share any point: crossing edges, or one inside the other.</summary>
		internal static bool Overlap(Vector2[] a, Vector2[] b)
		{
			if (a.Length < 3 || b.Length < 3) return false;
			for (int i = 0; i < a.Length; i++)
			{
				Vector2 a1 = a[i], a2 = a[(i + 1) % a.Length];
				for (int j = 0; j < b.Length; j++)
				{
					if (Cross(a1, a2, b[j], b[(j + 1) % b.Length])) return true;
				}
			}
			return Inside(a[0], b) || Inside(b[0], a);
		}

		internal static bool Inside(Vector2 p, Vector2[] poly)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
			{
				if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
					p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
				{
					inside = !inside;
				}
			}
			return inside;
		}

		static float Side(Vector2 a, Vector2 b, Vector2 c)
		{
			return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
		}

		static bool Cross(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
		{
			float d1 = Side(q1, q2, p1), d2 = Side(q1, q2, p2), d3 = Side(p1, p2, q1), d4 = Side(p1, p2, q2);
			if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
			return (d1 == 0 && On(q1, q2, p1)) || (d2 == 0 && On(q1, q2, p2)) || (d3 == 0 && On(p1, p2, q1)) || (d4 == 0 && On(p1, p2, q2));
		}

		static bool On(Vector2 a, Vector2 b, Vector2 p)
		{
			return Math.Min(a.x, b.x) <= p.x && p.x <= Math.Max(a.x, b.x) && Math.Min(a.y, b.y) <= p.y && p.y <= Math.Max(a.y, b.y);
		}

		internal static void Bounds(Vector2[] w, out Vector2 min, out Vector2 max)
		{
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector2 v in w)
			{
				min = new Vector2(Math.Min(min.x, v.x), Math.Min(min.y, v.y));
				max = new Vector2(Math.Max(max.x, v.x), Math.Max(max.y, v.y));
			}
		}
	}
}
