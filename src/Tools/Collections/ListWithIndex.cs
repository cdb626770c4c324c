using System;
using System.Collections.Generic;

namespace Tools.Collections {
	/// <summary>
	/// A list with a movable cursor. GetAtIndex reads the element at Index and fails if Index is
	/// out of range.
	/// </summary>
	public class ListWithIndex<T> : List<T> {

		protected int _index = 0;

		public ListWithIndex() : base() {}

		//
		// Index
		//
		public int Index {
			get {
				return this._index;
			}
			set {
				this._index = value;
			}
		}

		public T GetAtIndex {
			get {
				return this[this._index];
			}
		}
		
		public void CopyFrom( ListWithIndex<T> c ) {
			Clear();
			AddRange( c );
			_index = c._index;
		}
		
		/// <summary>
		/// This hides List.Clear rather than overriding it. Calling Clear through a plain
		/// List&lt;T&gt; reference keeps the old index.
		/// </summary>
		public new void Clear() {
			base.Clear();
			_index = 0;
		}
		
		public override string ToString() {
			return base.ToString() + " Index " + this._index;
		}
	}
}
