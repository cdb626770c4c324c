using System.Collections.Generic;
using Pathfinder;
using MathExtension;
using Tools.Collections;

// http://en.wikipedia.org/wiki/Breadth-first_search
//
// This implementation thereby follows (slightly) modified suggestions for
// the a star search algorithm.
// - The element have sorted on insert instead on add.
// - Cost is on insert of an element, no longer set with the first visit.
// - The first element is always the winner.

namespace Pathfinder {
	public class SimplifiedAStar : AbstractPath{		
		//
		// Elements
		//
		public class Element {
			public int2 x;
			public Element prev;
			public int g;
			public int h;
			
			public override string ToString() {
				return x + " : " + g + "+" + h;
			}
		}
		
		public int2 _from;
		public int2 _to;
		
		public List<Element> _todo = new List<Element>();
		public List<Element> _done = new List<Element>();
		
		protected List<NeighbourCost> neighbours = new List<NeighbourCost>();

		public void SearchPath(
							   ref ListWithIndex<int2> walkpath,
							   int2 from,
							   int2 to) {
			List<int2> lwi = walkpath;
			SearchPath (ref lwi, from, to);
		}

		public void SearchPath(
			ref List<int2> walkpath,
			int2 from,
			int2 to) {
			
			_todo.Clear ();
			_done.Clear ();
			
			_from = from;
			_to = to;

			// The search runs backwards from the target so that following prev links from the
			// start yields the path in walking order.
			Add (to, null, 0);
			neighbours.Clear ();
			
			Element x;
			bool found = false;
			
			// I did not find a more effective function to check if a point has
			// been visited. I the maze is large, then you are in trouble.
			
			while (_todo.Count > 0) {
				x = _todo[0];
				_todo.RemoveAt(0);
				
				if (x.x == from) {
					found = true;
					break; // first found is the winner
				}
				
				GetNeighbours (ref neighbours, x.x);
				for (int e = 0; e < neighbours.Count; e++) {
					var arrowToX = neighbours[e].x;
					// Cells already added are never added again, so a cheaper route found later is
					// ignored.
					if(!Contains(arrowToX)) {
						Add( arrowToX, x, neighbours[e].cost );
					}
				}
			}
			
			// When no path exists the walk path is left untouched.
			if( !found )
				return;

			// For easy reverse search the elements have a link to the previous one.
			for( Element e = GetElement ( from) ; e != null ; e = e.prev )
				walkpath.Add (e.x);
		}

		//
		// Get a closed element.
		//
		private Element GetElement(int2 x) {
			Element found = null;
			// Linear scan, so each lookup costs time proportional to the cells seen so far.
			foreach(var item in _done) {
				if(item.x == x) {
					found = item;
					break;
				}
			}
			return found;
		}
		//
		// Contains closed element?
		//
		private bool Contains(int2 x) {
			return GetElement(x) != null;
		}

		//
		// Add and order
		//
		private void Add (int2 x, Element prev, int cost) {
			Element elem = new Element();
			elem.x = x;
			elem.prev = prev;
			// g counts steps, while h holds the neighbour cost rather than a distance estimate.
			elem.g = prev != null ? prev.g + 1 : 0;
			elem.h = cost;
			_done.Add (elem);
			
			int elemF = elem.g + elem.h;
			// Equal scores go after existing ones, so earlier entries win ties.
			for (int i = 0; i < _todo.Count; i++) {
				Element todo = _todo[i];
				if (elemF < todo.g + todo.h) {
					_todo.Insert (i, elem); return;
				}
			}
			_todo.Add (elem);
		}
	}
}
