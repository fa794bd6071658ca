/*
 * ArrayList of boxed ints, sorted ascending in place by a recursive quicksort that takes the last
 * element of each range as pivot. Every element must be an int, or the casts throw.
 */
using System;
using System.Collections;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// Summary description for SortInteger.
	/// </summary>
	public class SortInteger:System.Collections.ArrayList
	{
		public SortInteger():base()
		{
			
		}

		public virtual void sort()
		{
			// An empty list calls quickSort(0, -1), which does nothing.
			quickSort(0, this.Count - 1);
		}

		/// <summary>
		/// The left pointer stops at an element not below the pivot, and the right pointer at one
		/// not above it, stopping at index 0. The two elements swap until the pointers cross. The
		/// pivot then moves to the left pointer's slot, and both sides are sorted in turn.
		/// </summary>
		private void  quickSort(int left, int right)
		{
			if (right > left)
			{
				object comparison = this[right];
				int pointerLeft = left - 1;
				int pointerRight = right;
				for (; ; )
				{
					while (lessThan(this[++pointerLeft], comparison))
					;
					while (pointerRight > 0)
					{
						if (lessThanOrEqual(this[--pointerRight], comparison))
							break;
					}
					if (pointerLeft >= pointerRight)
						break;
					swap(pointerLeft, pointerRight);
				}
				swap(pointerLeft, right);
				quickSort(left, pointerLeft - 1);
				quickSort(pointerLeft + 1, right);
			}
		}
		
		private void  swap(int loc1, int loc2)
		{
			object temp = this[loc1];
			this[loc1] = this[loc2];
			this[loc2] = temp;
		}
		
		private bool lessThan(object a, object b)
		{
			return (int)a < (int)b;
		}
		
		private bool lessThanOrEqual(object a, object b)
		{
			return (int)a <= (int)b;
		}
	}
}
