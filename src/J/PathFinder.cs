using System.Collections.Generic;
using UnityEngine;

namespace J
{
	/// <summary>
	/// A* over JNode tiles. finalPath runs from start to goal inclusive, so a walk costs Count - 1
	/// steps; it is empty when the goal cannot be reached.
	/// </summary>
	public class PathFinder : MonoBehaviour
	{
		public List<JNode> finalPath = new List<JNode>();

		public void GetPath(JNode start, JNode goal)
		{
			ResetPath();
			var open = new List<JNode> { start };
			start.isOpen = true;
			start.h = start.f = Cost(start, goal);
			while (open.Count > 0)
			{
				JNode cur = open[0];
				foreach (var n in open)
				{
					if (n.f < cur.f) cur = n;
				}
				if (cur == goal)
				{
					for (JNode n = goal; n != null; n = n.parent) finalPath.Insert(0, n);
					return;
				}
				open.Remove(cur);
				cur.isOpen = false;
				cur.isClosed = true;
				foreach (var adj in Adjacents(cur))
				{
					if (!adj || adj.isClosed || !adj.isWalkable) continue;
					float g = cur.g + Cost(cur, adj);
					if (adj.isOpen && g >= adj.g) continue;
					adj.parent = cur;
					adj.g = g;
					adj.h = Cost(adj, goal);
					adj.f = g + adj.h;
					if (!adj.isOpen)
					{
						adj.isOpen = true;
						open.Add(adj);
					}
				}
			}
		}

		/// <summary>
		/// Clears the path and the search state kept on every node.
		/// </summary>
		public void ResetPath()
		{
			finalPath.Clear();
			foreach (var n in FindObjectsOfType<JNode>())
			{
				n.f = n.g = n.h = 0;
				n.parent = null;
				n.isOpen = n.isClosed = false;
			}
		}

		static IEnumerable<JNode> Adjacents(JNode n)
		{
			if (n.adjacents_cross != null)
				foreach (var a in n.adjacents_cross) yield return a;
			if (n.adjacents_diagonal != null && !n.isUnwalkableDiagonal)
				foreach (var a in n.adjacents_diagonal) yield return a;
		}

		static float Cost(JNode a, JNode b)
		{
			return Vector3.Distance(a.transform.position, b.transform.position);
		}
	}
}
