// Stand-in for the NesScripts PathFind asset (Point, Grid, Pathfinding): plain, an A* search over a grid of walkable tiles.
using System;
using System.Collections.Generic;

namespace NesScripts.Controls.PathFind {
	// A tile of the grid. A class, so a point in a path list can be changed in place with Set.
	public class Point {
		public int x;
		public int y;

		public Point (int x, int y) {
			this.x = x;
			this.y = y;
		}

		public void Set (int x, int y) {
			this.x = x;
			this.y = y;
		}

		public override bool Equals (object obj) {
			Point p = obj as Point;
			return (object)p != null && p.x == x && p.y == y;
		}

		public override int GetHashCode () {
			return x * 7919 + y;
		}

		public static bool operator == (Point a, Point b) {
			if ((object)a == null)
				return (object)b == null;
			return a.Equals (b);
		}

		public static bool operator != (Point a, Point b) {
			return !(a == b);
		}

		public override string ToString () {
			return "(" + x + ", " + y + ")";
		}
	}

	// The tiles, indexed [x, y]: true where a tile can be walked on.
	public class Grid {
		internal readonly bool[,] walkable;
		internal readonly int width;
		internal readonly int height;

		public Grid (bool[,] walkable) {
			this.walkable = (bool[,])walkable.Clone ();
			width = walkable.GetLength (0);
			height = walkable.GetLength (1);
		}

		internal bool Contains (int x, int y) {
			return x >= 0 && y >= 0 && x < width && y < height;
		}
	}

	public static class Pathfinding {
		// Manhattan: four neighbours (up, down, left, right). Euclidean: eight, diagonals
		// included (not across the corner of a blocked tile) unless ignoreDiagonals is set.
		public enum DistanceType {
			Euclidean,
			Manhattan
		}

		static readonly int[] dx = { 1, -1, 0, 0, 1, 1, -1, -1 };
		static readonly int[] dy = { 0, 0, 1, -1, 1, -1, 1, -1 };

		// The tiles from 'from' to 'to', leaving out 'from' and ending on 'to', each a new Point.
		// Empty when there is no path, when a point is off the grid or the target can't be walked
		// on, or when 'from' is 'to'. The start tile itself need not be walkable.
		public static List<Point> FindPath (Grid grid, Point from, Point to, DistanceType distance = DistanceType.Euclidean, bool ignoreDiagonals = false) {
			List<Point> path = new List<Point> ();
			if (!grid.Contains (from.x, from.y) || !grid.Contains (to.x, to.y))
				return path;
			if (!grid.walkable[to.x, to.y] || (from.x == to.x && from.y == to.y))
				return path;

			int w = grid.width;
			int start = from.x + from.y * w;
			int goal = to.x + to.y * w;
			int neighbours = distance == DistanceType.Manhattan || ignoreDiagonals ? 4 : 8;

			float[] cost = new float[w * grid.height];
			int[] cameFrom = new int[cost.Length];
			bool[] closed = new bool[cost.Length];
			for (int i = 0; i < cost.Length; i++) {
				cost[i] = float.PositiveInfinity;
				cameFrom[i] = -1;
			}
			cost[start] = 0;
			// Ordered by estimated total, then by estimate left (nearer the goal first).
			PriorityQueue<int, (float, float)> open = new PriorityQueue<int, (float, float)> ();
			float h0 = Estimate (from.x, from.y, to, distance);
			open.Enqueue (start, (h0, h0));

			while (open.Count > 0) {
				int current = open.Dequeue ();
				if (closed[current])
					continue;
				if (current == goal)
					break;
				closed[current] = true;
				int cx = current % w;
				int cy = current / w;
				for (int n = 0; n < neighbours; n++) {
					int nx = cx + dx[n];
					int ny = cy + dy[n];
					if (!grid.Contains (nx, ny) || !grid.walkable[nx, ny])
						continue;
					// A diagonal step needs both tiles beside it free.
					if (n >= 4 && (!grid.walkable[nx, cy] || !grid.walkable[cx, ny]))
						continue;
					int next = nx + ny * w;
					if (closed[next])
						continue;
					float c = cost[current] + (n >= 4 ? 1.41421356f : 1f);
					if (c < cost[next]) {
						cost[next] = c;
						cameFrom[next] = current;
						float h = Estimate (nx, ny, to, distance);
						open.Enqueue (next, (c + h, h));
					}
				}
			}

			if (cameFrom[goal] < 0)
				return path;
			for (int t = goal; t != start; t = cameFrom[t])
				path.Add (new Point (t % w, t / w));
			path.Reverse ();
			return path;
		}

		static float Estimate (int x, int y, Point to, DistanceType distance) {
			int ax = Math.Abs (to.x - x);
			int ay = Math.Abs (to.y - y);
			if (distance == DistanceType.Manhattan)
				return ax + ay;
			return (float)Math.Sqrt (ax * ax + ay * ay);
		}
	}
}
