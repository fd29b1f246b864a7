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
		// Manhattan: four neighbours (up, down, left, right).
		public enum DistanceType {
			Manhattan
		}

		static readonly int[] dx = { 1, -1, 0, 0 };
		static readonly int[] dy = { 0, 0, 1, -1 };

		// The tiles from 'from' to 'to', leaving out 'from' and ending on 'to', each a new Point.
		// Empty when there is no path, when a point is off the grid or the target can't be walked
		// on, or when 'from' is 'to'. The start tile itself need not be walkable.
		public static List<Point> FindPath (Grid grid, Point from, Point to, DistanceType distance, bool ignoreDiagonals) {
			List<Point> path = new List<Point> ();
			if (!grid.Contains (from.x, from.y) || !grid.Contains (to.x, to.y))
				return path;
			if (!grid.walkable[to.x, to.y] || (from.x == to.x && from.y == to.y))
				return path;

			int w = grid.width;
			int start = from.x + from.y * w;
			int goal = to.x + to.y * w;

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
			float h0 = Estimate (from.x, from.y, to);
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
				for (int n = 0; n < 4; n++) {
					int nx = cx + dx[n];
					int ny = cy + dy[n];
					if (!grid.Contains (nx, ny) || !grid.walkable[nx, ny])
						continue;
					int next = nx + ny * w;
					if (closed[next])
						continue;
					float c = cost[current] + 1f;
					if (c < cost[next]) {
						cost[next] = c;
						cameFrom[next] = current;
						float h = Estimate (nx, ny, to);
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

		static float Estimate (int x, int y, Point to) {
			return Math.Abs (to.x - x) + Math.Abs (to.y - y);
		}
	}
}
