/*
 * Sorts a range of an array in place, either generically through an IComparer<T> or for double[]
 * with the built-in operators. Sort<T> and SortDoubles first run a cheap presort pass that can
 * finish already-sorted input and shrink the range to its unsorted middle. They then hand the rest
 * to a quicksort that uses insertion sort on short ranges and heap sort once its depth budget runs
 * out. Ranges above ParallelThreshold get a TaskTracker. Large subranges are then started as tasks
 * through small state objects, and the entry point calls the tracker's ᜀ() after the top-level
 * sort returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
internal class ArraySorter
{
	/// <summary>
	/// Ranges larger than this get a TaskTracker; within QuickSort a split-off subrange is started
	/// as its own task only when it is at least this big.
	/// </summary>
	private const int ParallelThreshold = 3072;
	internal static void Sort(SortableSeries<double> series)
	{
		// Sorts from index 0, taking the array from the series' ᜍ() and the element count from its
		// ᜌ().
		SortDoubles(series.ᜍ(), 0, series.ᜌ());
	}
	internal static void Sort<T>(T[] items, int start, int count, IComparer<T> comparer, bool allowParallel = true)
	{
		// Zero or one element needs no work, and the guard also makes the run scan below safe,
		// since it reads items[low + 1] before any bounds check.
		if (count <= 1)
		{
			return;
		}
		int low = start;
		int high = start + count - 1;
		T first;
		T second;
		// Compares mirrored pairs from both ends and swaps any pair whose front is greater, so
		// reversed input becomes sorted in one pass: [5,4,3,2,1] swaps 5/1 and 4/2 to give
		// [1,2,3,4,5], and the run scan then returns at once.
		for (; low < high; low++, high--)
		{
			first = items[low];
			second = items[high];
			if (comparer.Compare(first, second) > 0)
			{
				items[low] = second;
				items[high] = first;
			}
		}
		low = start;
		// Length of the non-decreasing run starting at start; if it reaches count, the whole range
		// is already sorted and the method returns.
		int ascending = 1;
		first = items[low];
		while (true)
		{
			second = items[low + ascending];
			if (comparer.Compare(first, second) > 0)
			{
				break;
			}
			if (++ascending >= count)
			{
				return;
			}
			first = second;
		}
		high = start + count - 1;
		// Length of the non-decreasing run ending at the last element. The loop needs no bounds
		// check, because the scan above stopped at an out-of-order pair and this backward scan
		// stops at that pair at the latest.
		int descending = 1;
		second = items[high];
		while (true)
		{
			first = items[high - descending];
			if (comparer.Compare(first, second) > 0)
			{
				break;
			}
			descending++;
			second = first;
		}
		// When the two runs are long enough (more than count/16), only the middle is sorted. The
		// code finds the min and max of the unsorted middle, then moves low back while min is
		// smaller and high forward while max is larger, and keeps [low, high). Example:
		// [1,2,3,9,7,8,10,11] folds to [1,2,3,7,9,8,10,11], giving runs 5 and 3, min 8 and max 9,
		// so low=3 and high=6, and only [7,9,8] is sorted.
		if (ascending + descending > count >> 4)
		{
			low += ascending - 1;
			high -= descending - 1;
			T min = items[low];
			T max = min;
			for (; low <= high; low++)
			{
				first = items[low];
				if (comparer.Compare(first, min) < 0)
				{
					min = first;
				}
				else if (comparer.Compare(first, max) > 0)
				{
					max = first;
				}
			}
			low = start + ascending - 1;
			while (low > start && comparer.Compare(min, items[low]) < 0)
			{
				low--;
			}
			while (high < start + count && comparer.Compare(max, items[high]) > 0)
			{
				high++;
			}
			start = low;
			count = high - low;
		}
		// QuickSort decrements this on each split and heap-sorts a range once it reaches zero,
		// which bounds recursion when pivots split badly.
		int depthLimit = SortMath.ᜉ(count) * 2;
		// A null tracker keeps the whole sort on the calling thread.
		TaskTracker tracker = ((allowParallel && count > ParallelThreshold) ? new TaskTracker() : null);
		QuickSort<T>(items, start, start + count - 1, depthLimit, comparer, tracker);
		if (tracker != null)
		{
			// Runs once the top-level QuickSort has returned; subrange tasks it started may still
			// be running at that point.
			tracker.ᜀ();
		}
	}
	private static void Swap<T>(ref T left, ref T right)
	{
		T temp = left;
		left = right;
		right = temp;
	}
	/// <summary>
	/// Picks a pivot from five sample positions (first, quarter, middle, three-quarter, last) by a
	/// fixed compare-and-swap sequence. Only local copies are swapped, so the array is not changed,
	/// and the result is always one of the sampled elements.
	/// </summary>
	private static T MedianOfFive<T>(T[] items, IComparer<T> comparer, int start, int count)
	{
		int quarter = count >> 2;
		T first = items[start];
		T second = items[start + quarter];
		T middle = items[start + (count >> 1)];
		T fourth = items[start + count - 1 - quarter];
		T last = items[start + count - 1];
		if (comparer.Compare(second, middle) > 0)
		{
			Swap<T>(ref second, ref middle);
		}
		if (comparer.Compare(fourth, last) > 0)
		{
			Swap<T>(ref fourth, ref last);
		}
		if (comparer.Compare(second, fourth) > 0)
		{
			Swap<T>(ref second, ref fourth);
		}
		if (comparer.Compare(middle, last) > 0)
		{
			Swap<T>(ref middle, ref last);
		}
		if (comparer.Compare(middle, first) > 0)
		{
			Swap<T>(ref middle, ref first);
		}
		if (comparer.Compare(first, fourth) > 0)
		{
			first = fourth;
			if (comparer.Compare(middle, first) > 0)
			{
				first = middle;
			}
		}
		return first;
	}
	/// <summary>
	/// Same idea as MedianOfFive, over nine positions spaced count/8 apart around the start, centre
	/// and end; QuickSort uses it only for ranges above 3000 elements, where these offsets stay
	/// inside the range.
	/// </summary>
	private static T MedianOfNine<T>(T[] items, IComparer<T> comparer, int start, int count)
	{
		int step = count >> 3;
		int center = start + (count >> 1);
		int end = start + count - 1;
		T v1 = items[start];
		T v2 = items[start + step];
		T v3 = items[start + step + step];
		T v4 = items[center - step];
		T v5 = items[center];
		T v6 = items[center + step];
		T v7 = items[center + step + step];
		T v8 = items[end - step];
		T v9 = items[end];
		if (comparer.Compare(v2, v3) > 0)
		{
			Swap<T>(ref v2, ref v3);
		}
		if (comparer.Compare(v1, v6) > 0)
		{
			Swap<T>(ref v1, ref v6);
		}
		if (comparer.Compare(v8, v9) > 0)
		{
			Swap<T>(ref v8, ref v9);
		}
		if (comparer.Compare(v5, v2) > 0)
		{
			Swap<T>(ref v5, ref v2);
		}
		if (comparer.Compare(v4, v1) > 0)
		{
			Swap<T>(ref v4, ref v1);
		}
		if (comparer.Compare(v7, v8) > 0)
		{
			Swap<T>(ref v7, ref v8);
		}
		if (comparer.Compare(v2, v3) > 0)
		{
			Swap<T>(ref v2, ref v3);
		}
		if (comparer.Compare(v1, v6) > 0)
		{
			Swap<T>(ref v1, ref v6);
		}
		if (comparer.Compare(v8, v9) > 0)
		{
			Swap<T>(ref v8, ref v9);
		}
		if (comparer.Compare(v5, v4) > 0)
		{
			Swap<T>(ref v5, ref v4);
		}
		if (comparer.Compare(v6, v9) > 0)
		{
			Swap<T>(ref v6, ref v9);
		}
		if (comparer.Compare(v1, v8) > 0)
		{
			Swap<T>(ref v1, ref v8);
		}
		if (comparer.Compare(v4, v7) > 0)
		{
			Swap<T>(ref v4, ref v7);
		}
		if (comparer.Compare(v2, v1) > 0)
		{
			Swap<T>(ref v2, ref v1);
		}
		if (comparer.Compare(v3, v6) > 0)
		{
			Swap<T>(ref v3, ref v6);
		}
		if (comparer.Compare(v1, v8) > 0)
		{
			Swap<T>(ref v1, ref v8);
		}
		if (comparer.Compare(v1, v3) > 0)
		{
			Swap<T>(ref v1, ref v3);
		}
		if (comparer.Compare(v7, v1) > 0)
		{
			Swap<T>(ref v7, ref v1);
			if (comparer.Compare(v1, v3) > 0)
			{
				Swap<T>(ref v1, ref v3);
			}
		}
		return v1;
	}
	/// <summary>
	/// Packs the arguments into a state object so a parameterless Action can run QuickSort on the
	/// subrange as a task that keeps the tracker and may start further tasks.
	/// </summary>
	private static void SortRangeParallel<T>(T[] items, int start, int end, int depth, IComparer<T> comparer, TaskTracker tracker)
	{
		ParallelSortState<T> state = new ParallelSortState<T>();
		state.Items = items;
		state.Start = start;
		state.End = end;
		state.Depth = depth;
		state.Comparer = comparer;
		state.Tracker = tracker;
		try
		{
			// The task is handed to the tracker before it starts. If creating, handing over or
			// starting throws, the empty catch falls through to sorting the same range on this
			// thread without a tracker.
			Task task = new Task(new Action(state.Run));
			state.Tracker.ᜀ(task);
			task.Start();
			return;
		}
		catch
		{
		}
		QuickSort<T>(state.Items, state.Start, state.End, state.Depth, state.Comparer, (TaskTracker)null);
	}
	/// <summary>
	/// Sorts items[start..end] inclusive. It recurses into the smaller side of each split and loops
	/// on the larger one, so stack depth grows with the logarithm of the range size rather than
	/// with the range size.
	/// </summary>
	private static void QuickSort<T>(T[] items, int start, int end, int depth, IComparer<T> comparer, TaskTracker tracker)
	{
		while (true)
		{
			int count = end - start + 1;
			// Ranges of up to 11 elements are finished directly, without choosing a pivot.
			switch (count)
			{
			case 0:
			case 1:
				return;
			case 2:
				SwapIfGreater<T>(items, start, comparer);
				return;
			case 3:
				SortThree<T>(items, start, comparer);
				return;
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
			case 11:
				InsertionSort<T>(items, start, count, comparer);
				return;
			}
			if (--depth == 0)
			{
				HeapSort<T>(items, start, count, comparer);
				return;
			}
			// The pivot is a copy of an element in the range, so at least one element compares
			// equal to it and is left out of both subranges. This guarantees every pass makes
			// progress.
			T pivot = ((count <= 3000) ? MedianOfFive<T>(items, comparer, start, count) : MedianOfNine<T>(items, comparer, start, count));
			// Three-way partition: elements equal to the pivot are parked at the front in [start,
			// lessEnd) and at the back in (greaterStart, end], while [lessEnd, left) collects
			// smaller elements and (right, greaterStart] collects larger ones.
			int lessEnd = start;
			int left = lessEnd;
			int greaterStart = end;
			int right = greaterStart;
			while (true)
			{
				while (left <= right)
				{
					int result = comparer.Compare(items[left], pivot);
					if (result > 0)
					{
						break;
					}
					if (result == 0)
					{
						Swap<T>(ref items[lessEnd++], ref items[left]);
					}
					left++;
				}
				while (right >= left)
				{
					int result = comparer.Compare(items[right], pivot);
					if (result < 0)
					{
						break;
					}
					if (result == 0)
					{
						Swap<T>(ref items[greaterStart--], ref items[right]);
					}
					right--;
				}
				if (left > right)
				{
					break;
				}
				// Both scans stopped on misplaced elements (a larger one on the left, a smaller
				// one on the right), so swapping them lets both scans continue.
				Swap<T>(ref items[left++], ref items[right--]);
			}
			// Every element went to the front equal block, so all of them equal the pivot and the
			// range is done.
			if (lessEnd > end)
			{
				return;
			}
			// Moves the parked equal blocks into the middle. Each swap loop runs the shorter of
			// the two block lengths, which is enough to exchange the blocks.
			int lessCount = left - lessEnd;
			int equalLeftCount = lessEnd - start;
			int swapCount = ((equalLeftCount < lessCount) ? equalLeftCount : lessCount);
			for (int i = 0; i < swapCount; i++)
			{
				Swap<T>(ref items[start + i], ref items[left - i - 1]);
			}
			int greaterCount = greaterStart - right;
			int equalRightCount = end - greaterStart;
			swapCount = ((equalRightCount < greaterCount) ? equalRightCount : greaterCount);
			for (int k = 0; k < swapCount; k++)
			{
				Swap<T>(ref items[end - k], ref items[right + k + 1]);
			}
			int subStart;
			int subEnd;
			// The smaller side is sorted by the call below, and the larger side becomes the new
			// range for the next loop pass.
			if (lessCount < greaterCount)
			{
				subStart = start;
				subEnd = start + lessCount - 1;
				start = end - greaterCount + 1;
			}
			else
			{
				subStart = end - greaterCount + 1;
				subEnd = end;
				end = start + lessCount - 1;
			}
			// Only the task path passes the tracker on; the direct recursive call passes null, so
			// that subrange is sorted on this thread.
			if (tracker != null && subEnd - subStart >= ParallelThreshold)
			{
				SortRangeParallel<T>(items, subStart, subEnd, depth, comparer, tracker);
			}
			else
			{
				QuickSort<T>(items, subStart, subEnd, depth, comparer, (TaskTracker)null);
			}
		}
	}
	/// <summary>
	/// The heap lives in slots 1..last relative to start, with children at 2i and 2i+1. Slot 0
	/// holds one loose element, and the current maximum is the larger of slots 0 and 1. Popping
	/// stops when three slots remain, and SortThree finishes them.
	/// </summary>
	internal static void HeapSort<T>(T[] items, int start, int count, IComparer<T> comparer)
	{
		switch (count)
		{
		case 1:
			break;
		case 2:
			SwapIfGreater<T>(items, start, comparer);
			break;
		case 3:
			SortThree<T>(items, start, comparer);
			break;
		default:
		{
			int index = count / 2;
			count--;
			for (; index > 0; index--)
			{
				SiftDown<T>(items, start, index, count, comparer);
			}
			for (index = count; index >= 3; index--)
			{
				PopMax<T>(items, start, index, comparer);
			}
			SortThree<T>(items, start, comparer);
			break;
		}
		}
	}
	/// <summary>
	/// Moves the value at index down a max-heap whose last slot is last. It shifts larger children
	/// up into the hole and writes the value once at the end. The child != last test keeps child +
	/// 1 inside the heap.
	/// </summary>
	private static void SiftDown<T>(T[] items, int start, int index, int last, IComparer<T> comparer)
	{
		T value = items[start + index];
		int child = index;
		while (last >= (child += child))
		{
			if (child != last && comparer.Compare(items[start + child], items[start + child + 1]) < 0)
			{
				child++;
			}
			if (comparer.Compare(value, items[start + child]) >= 0)
			{
				break;
			}
			items[start + index] = items[start + child];
			index = child;
		}
		items[start + index] = value;
	}
	/// <summary>
	/// Moves the larger of slot 0 and heap root slot 1 to slot last. If the root wins, the old slot
	/// 0 value is sifted into the heap first; the element previously at last then becomes the new
	/// loose slot 0.
	/// </summary>
	private static void PopMax<T>(T[] items, int start, int last, IComparer<T> comparer)
	{
		T first = items[start];
		T second = items[start + 1];
		if (comparer.Compare(first, second) < 0)
		{
			items[start + 1] = first;
			SiftDown<T>(items, start, 1, last, comparer);
			items[start] = items[start + last];
			items[start + last] = second;
		}
		else
		{
			items[start] = items[start + last];
			items[start + last] = first;
		}
	}
	/// <summary>
	/// Inserts each element into the sorted prefix before it by shifting larger elements one slot
	/// right.
	/// </summary>
	internal static void InsertionSort<T>(T[] items, int start, int count, IComparer<T> comparer)
	{
		int last = start + count - 1;
		int index = start;
		while (index < last)
		{
			T value = items[++index];
			// An element not smaller than its left neighbour is already in place, so sorted input
			// costs one comparison per element.
			if (comparer.Compare(items[index - 1], value) <= 0)
			{
				continue;
			}
			int position;
			for (position = index; position > start; position--)
			{
				T previous = items[position - 1];
				if (comparer.Compare(value, previous) > 0)
				{
					break;
				}
				items[position] = previous;
			}
			items[position] = value;
		}
	}
	internal static void SwapIfGreater<T>(T[] items, int start, IComparer<T> comparer)
	{
		T second = items[start + 1];
		if (comparer.Compare(items[start], second) > 0)
		{
			items[start + 1] = items[start];
			items[start] = second;
		}
	}
	/// <summary>
	/// Sorts three consecutive elements with at most three comparisons, writing only the slots that
	/// change; the case second &gt; first with third &gt; second is already in order and writes
	/// nothing.
	/// </summary>
	internal static void SortThree<T>(T[] items, int start, IComparer<T> comparer)
	{
		T first = items[start];
		T second = items[start + 1];
		T third = items[start + 2];
		if (comparer.Compare(second, first) > 0)
		{
			if (comparer.Compare(third, second) <= 0)
			{
				if (comparer.Compare(third, first) > 0)
				{
					items[start + 1] = third;
					items[start + 2] = second;
				}
				else
				{
					items[start] = third;
					items[start + 1] = first;
					items[start + 2] = second;
				}
			}
		}
		else if (comparer.Compare(third, first) > 0)
		{
			items[start] = second;
			items[start + 1] = first;
		}
		else if (comparer.Compare(third, second) > 0)
		{
			items[start] = second;
			items[start + 1] = third;
			items[start + 2] = first;
		}
		else
		{
			items[start] = third;
			items[start + 2] = first;
		}
	}
	/// <summary>
	/// Same steps as Sort&lt;T&gt;, with the comparisons written as double operators. This path
	/// takes no allowParallel flag, so any range above ParallelThreshold gets a tracker.
	/// </summary>
	internal static void SortDoubles(double[] items, int start, int count)
	{
		if (count <= 1)
		{
			return;
		}
		int low = start;
		int high = start + count - 1;
		double first;
		double second;
		for (; low < high; low++, high--)
		{
			first = items[low];
			second = items[high];
			if (first > second)
			{
				items[low] = second;
				items[high] = first;
			}
		}
		low = start;
		int ascending = 1;
		first = items[low];
		while (true)
		{
			second = items[low + ascending];
			// Written as !(first <= second) so that a NaN on either side also ends the run; the
			// backward scan uses the same test and therefore stops at the same pair.
			if (!(first <= second))
			{
				break;
			}
			if (++ascending >= count)
			{
				return;
			}
			first = second;
		}
		high = start + count - 1;
		int descending = 1;
		second = items[high];
		while (true)
		{
			first = items[high - descending];
			if (!(first <= second))
			{
				break;
			}
			descending++;
			second = first;
		}
		if (ascending + descending > count >> 4)
		{
			low += ascending - 1;
			high -= descending - 1;
			double min = items[low];
			double max = min;
			for (; low <= high; low++)
			{
				first = items[low];
				if (first < min)
				{
					min = first;
				}
				else if (first > max)
				{
					max = first;
				}
			}
			low = start + ascending - 1;
			while (low > start && min < items[low])
			{
				low--;
			}
			while (high < start + count && max > items[high])
			{
				high++;
			}
			start = low;
			count = high - low;
		}
		int depthLimit = SortMath.ᜉ(count) * 2;
		TaskTracker tracker = ((count > ParallelThreshold) ? new TaskTracker() : null);
		QuickSortDoubles(items, start, start + count - 1, depthLimit, tracker);
		if (tracker != null)
		{
			tracker.ᜀ();
		}
	}
	private static void SortRangeParallelDoubles(double[] items, int start, int end, int depth, TaskTracker tracker)
	{
		ParallelDoubleSortState state = new ParallelDoubleSortState();
		state.Items = items;
		state.Start = start;
		state.End = end;
		state.Depth = depth;
		state.Tracker = tracker;
		try
		{
			Task task = new Task(new Action(state.Run));
			state.Tracker.ᜀ(task);
			task.Start();
			return;
		}
		catch
		{
		}
		QuickSortDoubles(state.Items, state.Start, state.End, state.Depth, (TaskTracker)null);
	}
	private static void QuickSortDoubles(double[] items, int start, int end, int depth, TaskTracker tracker)
	{
		while (true)
		{
			int count = end - start + 1;
			switch (count)
			{
			case 0:
			case 1:
				return;
			case 2:
				SortTwoDoubles(items, start);
				return;
			case 3:
				SortThreeDoubles(items, start);
				return;
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
			case 11:
				InsertionSortDoubles(items, start, end);
				return;
			}
			if (--depth == 0)
			{
				HeapSortDoubles(items, start, count);
				return;
			}
			// The returned index is treated as final: the ranges on each side of it are sorted
			// separately, and that position is never touched again.
			int pivotIndex = SortMath.ᜁ(items, start, end);
			int leftCount = pivotIndex - start;
			int rightCount = end - pivotIndex;
			int subStart;
			int subEnd;
			if (leftCount < rightCount)
			{
				subStart = start;
				subEnd = pivotIndex - 1;
				start = pivotIndex + 1;
			}
			else
			{
				subStart = pivotIndex + 1;
				subEnd = end;
				end = pivotIndex - 1;
			}
			// A task is started only when both sides are at least ParallelThreshold, which is
			// stricter than the generic path's test on the subrange alone.
			if (tracker != null && leftCount >= ParallelThreshold && rightCount >= ParallelThreshold)
			{
				SortRangeParallelDoubles(items, subStart, subEnd, depth, tracker);
			}
			else
			{
				QuickSortDoubles(items, subStart, subEnd, depth, (TaskTracker)null);
			}
		}
	}
	private static void HeapSortDoubles(double[] items, int start, int count)
	{
		switch (count)
		{
		case 1:
			break;
		case 2:
			SortTwoDoubles(items, start);
			break;
		case 3:
			SortThreeDoubles(items, start);
			break;
		default:
		{
			int index = count / 2;
			count--;
			for (; index > 0; index--)
			{
				SiftDownDoubles(items, start, index, count);
			}
			for (index = count; index >= 3; index--)
			{
				PopMaxDoubles(items, start, index);
			}
			SortThreeDoubles(items, start);
			break;
		}
		}
	}
	private static void SiftDownDoubles(double[] items, int start, int index, int last)
	{
		double value = items[start + index];
		int child = index;
		while (last >= (child += child))
		{
			if (child != last && items[start + child] < items[start + child + 1])
			{
				child++;
			}
			if (value >= items[start + child])
			{
				break;
			}
			items[start + index] = items[start + child];
			index = child;
		}
		items[start + index] = value;
	}
	private static void PopMaxDoubles(double[] items, int start, int last)
	{
		double first = items[start];
		double second = items[start + 1];
		if (first < second)
		{
			items[start + 1] = first;
			SiftDownDoubles(items, start, 1, last);
			items[start] = items[start + last];
			items[start + last] = second;
		}
		else
		{
			items[start] = items[start + last];
			items[start + last] = first;
		}
	}
	/// <summary>
	/// Takes an inclusive end rather than a count. The do-while may read items[position - 1] before
	/// its test, which is valid because index has already been moved past start.
	/// </summary>
	internal static void InsertionSortDoubles(double[] items, int start, int end)
	{
		int index = start;
		while (index < end)
		{
			double value = items[++index];
			int position = index;
			do
			{
				double previous = items[position - 1];
				if (!(value < previous))
				{
					break;
				}
				items[position] = previous;
				position--;
			}
			while (position != start);
			items[position] = value;
		}
	}
	private static void SortTwoDoubles(double[] items, int start)
	{
		double second = items[start + 1];
		if (items[start] > second)
		{
			items[start + 1] = items[start];
			items[start] = second;
		}
	}
	/// <summary>
	/// Sorts three consecutive doubles using only &gt; comparisons, returning early when the three
	/// are already ascending.
	/// </summary>
	private static void SortThreeDoubles(double[] items, int start)
	{
		double first = items[start];
		double second = items[start + 1];
		double third = items[start + 2];
		if (second > first)
		{
			if (third > second)
			{
				return;
			}
			if (third > first)
			{
				items[start + 1] = third;
				items[start + 2] = second;
			}
			else
			{
				items[start] = third;
				items[start + 1] = first;
				items[start + 2] = second;
			}
		}
		else if (third > first)
		{
			items[start] = second;
			items[start + 1] = first;
		}
		else if (third > second)
		{
			items[start] = second;
			items[start + 1] = third;
			items[start + 2] = first;
		}
		else
		{
			items[start] = third;
			items[start + 2] = first;
		}
	}
	/// <summary>
	/// Carries the arguments of one QuickSort call, so a task can run it with the same tracker and
	/// keep splitting off further tasks.
	/// </summary>
	private sealed class ParallelSortState<T>
	{
		public T[] Items;
		public int Start;
		public int End;
		public int Depth;
		public IComparer<T> Comparer;
		public TaskTracker Tracker;
		internal void Run()
		{
			QuickSort<T>(Items, Start, End, Depth, Comparer, Tracker);
		}
	}
	private sealed class ParallelDoubleSortState
	{
		public double[] Items;
		public int Start;
		public int End;
		public int Depth;
		public TaskTracker Tracker;
		internal void Run()
		{
			QuickSortDoubles(Items, Start, End, Depth, Tracker);
		}
	}
}
