// Stand-in for Unity's 2D physics (UnityEngine): part of the plain Unity stand-in; only overlap and ray queries and contact messages, no forces.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>A 2D collider. Its world shape comes from its transform (position, z rotation, lossyScale).</summary>
	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		internal virtual Shape2D WorldShape()
		{
			return Shape2D.FromBox(transform, 1f, 1f);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		internal override Shape2D WorldShape()
		{
			return Shape2D.FromBox(transform, size.x, size.y);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Shape2D WorldShape()
		{
			return Shape2D.FromCircle(transform, radius);
		}
	}

	/// <summary>A polygon collider, treated as the box of its bounds (size).</summary>
	public class PolygonCollider2D : BoxCollider2D
	{
	}

	/// <summary>What OnCollisionEnter2D/Stay2D receive: the other collider and its object.</summary>
	public class Collision2D
	{
		Collider2D _collider;

		internal Collision2D(Collider2D collider)
		{
			_collider = collider;
		}

		public Collider2D collider { get { return _collider; } }
		public GameObject gameObject { get { return _collider.gameObject; } }
		public Transform transform { get { return _collider.transform; } }
	}

	public struct RaycastHit2D
	{
		Collider2D _collider;
		float _distance;

		internal RaycastHit2D(Collider2D collider, float distance)
		{
			_collider = collider;
			_distance = distance;
		}

		public Collider2D collider { get { return _collider; } }
		public Transform transform { get { return _collider != null ? _collider.transform : null; } }
		public float distance { get { return _distance; } }
	}

	/// <summary>
	/// Queries over the enabled colliders of active objects, with Unity's defaults: triggers are hit
	/// and a ray that starts inside a collider hits it at distance 0. Simulate sends the contact
	/// messages once per frame.
	/// </summary>
	public static class Physics2D
	{
		// Overlapping pairs found on the previous frame.
		static HashSet<Pair> touching = new HashSet<Pair>(new PairComparer());
		// Unity's default: a ray also hits the collider it starts in (at distance 0).
		public static bool queriesStartInColliders = true;

		static Physics2D()
		{
			UnityHost.OnReset += () => { touching.Clear(); queriesStartInColliders = true; };
		}

		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle)
		{
			return FirstOverlap(Shape2D.Box(point.x, point.y, Math.Abs(size.x), Math.Abs(size.y), angle));
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius)
		{
			return FirstOverlap(Shape2D.Circle(point.x, point.y, Math.Abs(radius)));
		}

		/// <summary>The nearest collider along the ray (distance 0 for one the origin is in); none: collider null.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
		{
			List<RaycastHit2D> hits = Cast(origin, direction, distance);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		/// <summary>Every collider along the ray, nearest first.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
		{
			return Cast(origin, direction, distance).ToArray();
		}

		/// <summary>The collider under the point where the ray meets the collider's plane (a 2D query at the ray's x, y).</summary>
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity)
		{
			Vector3 o = ray.origin;
			Vector3 d = ray.direction;
			float len = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
			float dx = 0, dy = 0, dz = 0;
			if (len > 1e-12f)
			{
				dx = d.x / len;
				dy = d.y / len;
				dz = d.z / len;
			}
			RaycastHit2D best = new RaycastHit2D();
			float bestT = float.PositiveInfinity;
			foreach (Collider2D c in ActiveColliders())
			{
				float t = 0f;
				if (Math.Abs(dz) > 1e-6f)
				{
					t = (c.transform.position.z - o.z) / dz;
					if (t < 0f)
						t = 0f;
				}
				if (t > distance || t >= bestT)
					continue;
				float px = o.x + dx * t;
				float py = o.y + dy * t;
				if (c.WorldShape().Contains(px, py))
				{
					bestT = t;
					best = new RaycastHit2D(c, t);
				}
			}
			return best;
		}

		static Collider2D FirstOverlap(Shape2D query)
		{
			foreach (Collider2D c in ActiveColliders())
				if (Shape2D.Overlap(query, c.WorldShape()))
					return c;
			return null;
		}

		static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance)
		{
			float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
			float dx = 0, dy = 0;
			if (len > 1e-12f)
			{
				dx = direction.x / len;
				dy = direction.y / len;
			}
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in ActiveColliders())
			{
				float t;
				if (c.WorldShape().Ray(origin.x, origin.y, dx, dy, distance, out t) && (t > 0f || queriesStartInColliders))
					hits.Add(new RaycastHit2D(c, t));
			}
			// Stable: equal distances keep the colliders' order.
			return hits.OrderBy(h => h.distance).ToList();
		}

		static List<Collider2D> ActiveColliders()
		{
			return UnityHost.FindAll<Collider2D>().FindAll(c => c.enabled);
		}

		/// <summary>Called by the core after Simulate: on the frame the left button goes down, OnMouseDown to the scripts of the collider under the mouse.</summary>
		internal static void MouseDown()
		{
			Camera cam = Camera.main;
			if (!Input.GetMouseButtonDown(0) || cam == null)
				return;
			RaycastHit2D hit = GetRayIntersection(cam.ScreenPointToRay(Input.mousePosition));
			if (hit.collider != null)
				hit.collider.gameObject.SendToScripts("OnMouseDown");
		}

		/// <summary>
		/// Called by the core once per frame before Update: every pair of overlapping colliders (not on
		/// the same object, neither an ancestor of the other) gets OnTriggerEnter2D then OnTriggerStay2D
		/// when one is a trigger, else OnCollisionEnter2D then OnCollisionStay2D, on both objects' scripts.
		/// </summary>
		internal static void Simulate()
		{
			List<Collider2D> list = ActiveColliders();
			int n = list.Count;
			Shape2D[] shapes = new Shape2D[n];
			int[] byMinX = new int[n];
			for (int i = 0; i < n; i++)
			{
				shapes[i] = list[i].WorldShape();
				byMinX[i] = i;
			}
			Array.Sort(byMinX, (p, q) => shapes[p].minX.CompareTo(shapes[q].minX));

			// Sweep along x, then the exact test.
			List<long> found = new List<long>();
			for (int a = 0; a < n; a++)
			{
				int i = byMinX[a];
				for (int b = a + 1; b < n; b++)
				{
					int j = byMinX[b];
					if (shapes[j].minX >= shapes[i].maxX)
						break;
					if (shapes[j].minY >= shapes[i].maxY || shapes[i].minY >= shapes[j].maxY)
						continue;
					if (!Shape2D.Overlap(shapes[i], shapes[j]))
						continue;
					if (Related(list[i], list[j]))
						continue;
					int lo = Math.Min(i, j), hi = Math.Max(i, j);
					found.Add(((long)lo << 32) | (uint)hi);
				}
			}
			// Messages in the colliders' order.
			found.Sort();

			HashSet<Pair> now = new HashSet<Pair>(new PairComparer());
			List<KeyValuePair<Pair, bool>> messages = new List<KeyValuePair<Pair, bool>>();
			foreach (long key in found)
			{
				Pair p = new Pair(list[(int)(key >> 32)], list[(int)(key & 0xffffffff)]);
				now.Add(p);
				messages.Add(new KeyValuePair<Pair, bool>(p, !touching.Contains(p)));
			}
			touching = now;

			foreach (KeyValuePair<Pair, bool> m in messages)
			{
				Collider2D a = m.Key.a, b = m.Key.b;
				bool first = m.Value;
				if (a.isTrigger || b.isTrigger)
				{
					string method = first ? "OnTriggerEnter2D" : "OnTriggerStay2D";
					if (CanReceive(a, b))
						a.gameObject.SendToScripts(method, b);
					if (CanReceive(b, a))
						b.gameObject.SendToScripts(method, a);
				}
				else
				{
					string method = first ? "OnCollisionEnter2D" : "OnCollisionStay2D";
					if (CanReceive(a, b))
						a.gameObject.SendToScripts(method, new Collision2D(b));
					if (CanReceive(b, a))
						b.gameObject.SendToScripts(method, new Collision2D(a));
				}
			}
		}

		// A script of an earlier callback may have deactivated or destroyed either side.
		static bool CanReceive(Collider2D receiver, Collider2D other)
		{
			if (receiver == null || other == null)
				return false;
			GameObject go = receiver.gameObject;
			return go != null && go.activeInHierarchy;
		}

		// Same object, or one object above the other in the hierarchy.
		static bool Related(Collider2D a, Collider2D b)
		{
			Transform ta = a.transform, tb = b.transform;
			if (ReferenceEquals(ta, tb))
				return true;
			for (Transform t = tb.parent; !ReferenceEquals(t, null); t = t.parent)
			{
				if (ReferenceEquals(t, ta))
					return true;
			}
			for (Transform t = ta.parent; !ReferenceEquals(t, null); t = t.parent)
			{
				if (ReferenceEquals(t, tb))
					return true;
			}
			return false;
		}

		struct Pair
		{
			public Collider2D a, b;

			public Pair(Collider2D a, Collider2D b)
			{
				this.a = a;
				this.b = b;
			}
		}

		// Unordered pair of colliders, by reference.
		class PairComparer : IEqualityComparer<Pair>
		{
			public bool Equals(Pair x, Pair y)
			{
				return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b))
					|| (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
			}

			public int GetHashCode(Pair p)
			{
				return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
			}
		}
	}

	/// <summary>A world shape: an oriented box or a circle, with its axis-aligned bounds.</summary>
	internal struct Shape2D
	{
		const float Eps = 1e-4f;

		public bool circle;
		public float cx, cy;
		public float hx, hy;   // box half extents
		public float cos, sin; // box rotation
		public float r;        // circle radius
		public float minX, minY, maxX, maxY;

		public static Shape2D Box(float cx, float cy, float width, float height, float angleDegrees)
		{
			double rad = angleDegrees * Math.PI / 180.0;
			return Box(cx, cy, width, height, (float)Math.Cos(rad), (float)Math.Sin(rad));
		}

		public static Shape2D Box(float cx, float cy, float width, float height, float cos, float sin)
		{
			Shape2D s = new Shape2D();
			s.cx = cx;
			s.cy = cy;
			s.hx = width / 2f;
			s.hy = height / 2f;
			s.cos = cos;
			s.sin = sin;
			float ex = Math.Abs(s.cos) * s.hx + Math.Abs(s.sin) * s.hy;
			float ey = Math.Abs(s.sin) * s.hx + Math.Abs(s.cos) * s.hy;
			s.minX = cx - ex;
			s.maxX = cx + ex;
			s.minY = cy - ey;
			s.maxY = cy + ey;
			return s;
		}

		public static Shape2D Circle(float cx, float cy, float radius)
		{
			Shape2D s = new Shape2D();
			s.circle = true;
			s.cx = cx;
			s.cy = cy;
			s.r = radius;
			s.cos = 1f;
			s.minX = cx - radius;
			s.maxX = cx + radius;
			s.minY = cy - radius;
			s.maxY = cy + radius;
			return s;
		}

		public static Shape2D FromBox(Transform t, float width, float height)
		{
			float px, py, c, sn, sx, sy;
			World(t, out px, out py, out c, out sn, out sx, out sy);
			return Box(px, py, Math.Abs(width * sx), Math.Abs(height * sy), c, sn);
		}

		public static Shape2D FromCircle(Transform t, float radius)
		{
			float px, py, c, sn, sx, sy;
			World(t, out px, out py, out c, out sn, out sx, out sy);
			return Circle(px, py, Math.Abs(radius) * Math.Max(Math.Abs(sx), Math.Abs(sy)));
		}

		// The transform's world position, z rotation (cos, sin) and scale in the plane, composed up
		// the parents (the same as position, rotation and lossyScale for rotations about z).
		static void World(Transform t, out float px, out float py, out float c, out float s, out float sx, out float sy)
		{
			Vector3 lp = t.localPosition;
			Vector3 ls = t.localScale;
			px = lp.x;
			py = lp.y;
			sx = ls.x;
			sy = ls.y;
			PlaneRotation(t.localRotation, out c, out s);
			for (Transform p = t.parent; !ReferenceEquals(p, null); p = p.parent)
			{
				Vector3 pp = p.localPosition;
				Vector3 ps = p.localScale;
				float pc, pn;
				PlaneRotation(p.localRotation, out pc, out pn);
				float x = px * ps.x, y = py * ps.y;
				px = pp.x + x * pc - y * pn;
				py = pp.y + x * pn + y * pc;
				float nc = pc * c - pn * s;
				s = pn * c + pc * s;
				c = nc;
				sx *= ps.x;
				sy *= ps.y;
			}
		}

		// Where the rotation turns the x axis, seen in the plane.
		static void PlaneRotation(Quaternion q, out float c, out float s)
		{
			c = 1f - 2f * (q.y * q.y + q.z * q.z);
			s = 2f * (q.x * q.y + q.w * q.z);
			float len = (float)Math.Sqrt(c * c + s * s);
			if (len < 1e-6f)
			{
				c = 1f;
				s = 0f;
				return;
			}
			c /= len;
			s /= len;
		}

		// Into the box's own frame.
		void ToLocal(float px, float py, out float lx, out float ly)
		{
			float dx = px - cx, dy = py - cy;
			lx = dx * cos + dy * sin;
			ly = -dx * sin + dy * cos;
		}

		public bool Contains(float px, float py)
		{
			if (circle)
			{
				float dx = px - cx, dy = py - cy;
				return dx * dx + dy * dy <= r * r;
			}
			float lx, ly;
			ToLocal(px, py, out lx, out ly);
			return Math.Abs(lx) <= hx && Math.Abs(ly) <= hy;
		}

		/// <summary>True when the shapes overlap by more than a hair (touching edges don't count).</summary>
		public static bool Overlap(Shape2D a, Shape2D b)
		{
			if (a.minX >= b.maxX || b.minX >= a.maxX || a.minY >= b.maxY || b.minY >= a.maxY)
				return false;
			if (a.circle && b.circle)
			{
				float dx = a.cx - b.cx, dy = a.cy - b.cy;
				float rr = a.r + b.r - Eps;
				return rr > 0 && dx * dx + dy * dy < rr * rr;
			}
			if (a.circle)
				return BoxCircle(b, a);
			if (b.circle)
				return BoxCircle(a, b);
			return BoxBox(a, b);
		}

		static bool BoxCircle(Shape2D box, Shape2D c)
		{
			float lx, ly;
			box.ToLocal(c.cx, c.cy, out lx, out ly);
			if (Math.Abs(lx) < box.hx && Math.Abs(ly) < box.hy)
				return true;
			float qx = Math.Max(-box.hx, Math.Min(box.hx, lx));
			float qy = Math.Max(-box.hy, Math.Min(box.hy, ly));
			float dx = lx - qx, dy = ly - qy;
			float rr = c.r - Eps;
			return rr > 0 && dx * dx + dy * dy < rr * rr;
		}

		// Separating axes: the two axes of each box.
		static bool BoxBox(Shape2D a, Shape2D b)
		{
			float tx = b.cx - a.cx, ty = b.cy - a.cy;
			return !Separated(a.cos, a.sin, a, b, tx, ty)
				&& !Separated(-a.sin, a.cos, a, b, tx, ty)
				&& !Separated(b.cos, b.sin, a, b, tx, ty)
				&& !Separated(-b.sin, b.cos, a, b, tx, ty);
		}

		static bool Separated(float ax, float ay, Shape2D a, Shape2D b, float tx, float ty)
		{
			float d = Math.Abs(tx * ax + ty * ay);
			float ra = a.hx * Math.Abs(a.cos * ax + a.sin * ay) + a.hy * Math.Abs(-a.sin * ax + a.cos * ay);
			float rb = b.hx * Math.Abs(b.cos * ax + b.sin * ay) + b.hy * Math.Abs(-b.sin * ax + b.cos * ay);
			return d >= ra + rb - Eps;
		}

		/// <summary>Ray with a unit (or zero) direction: distance to the shape, 0 when the origin is inside.</summary>
		public bool Ray(float ox, float oy, float dx, float dy, float maxDistance, out float t)
		{
			t = 0f;
			if (Contains(ox, oy))
				return true;
			if (circle)
			{
				float mx = ox - cx, my = oy - cy;
				float b = mx * dx + my * dy;
				float c = mx * mx + my * my - r * r;
				if (b > 0f)
					return false;
				float disc = b * b - c;
				if (disc < 0f)
					return false;
				t = -b - (float)Math.Sqrt(disc);
				return t >= 0f && t <= maxDistance;
			}
			float lx, ly;
			ToLocal(ox, oy, out lx, out ly);
			float ldx = dx * cos + dy * sin;
			float ldy = -dx * sin + dy * cos;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			if (!Slab(lx, ldx, hx, ref tmin, ref tmax) || !Slab(ly, ldy, hy, ref tmin, ref tmax))
				return false;
			if (tmax < tmin || tmax < 0f)
				return false;
			t = Math.Max(tmin, 0f);
			return t <= maxDistance;
		}

		static bool Slab(float o, float d, float h, ref float tmin, ref float tmax)
		{
			if (Math.Abs(d) < 1e-12f)
				return Math.Abs(o) <= h;
			float t1 = (-h - o) / d, t2 = (h - o) / d;
			if (t1 > t2)
			{
				float tmp = t1;
				t1 = t2;
				t2 = tmp;
			}
			tmin = Math.Max(tmin, t1);
			tmax = Math.Min(tmax, t2);
			return true;
		}
	}
}
