// Stand-in for TNet's list (TNet.List): a small growable array with a public size, written from how the game uses it.

namespace TNet
{
	/// <summary>
	/// Growable array whose element count is the public 'size' field.
	/// </summary>

	public class List<T>
	{
		/// <summary>
		/// Delegate used by Sort: negative when left goes first, positive when right does.
		/// </summary>

		public delegate int CompareFunc (T left, T right);

		/// <summary>
		/// Backing array; only the first 'size' entries are used.
		/// </summary>

		public T[] buffer = new T[8];

		/// <summary>
		/// Number of entries in the list.
		/// </summary>

		public int size = 0;

		/// <summary>
		/// Entry at the index (below size).
		/// </summary>

		public T this[int i]
		{
			get { return buffer[i]; }
			set { buffer[i] = value; }
		}

		/// <summary>
		/// Append an entry.
		/// </summary>

		public void Add (T item)
		{
			if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
			buffer[size++] = item;
		}

		/// <summary>
		/// Remove the first equal entry; true if one was removed.
		/// </summary>

		public bool Remove (T item)
		{
			int i = IndexOf(item);
			if (i < 0) return false;
			RemoveAt(i);
			return true;
		}

		/// <summary>
		/// Remove the entry at the index, keeping the order of the rest.
		/// </summary>

		public void RemoveAt (int index)
		{
			if (index < 0 || index >= size) return;
			--size;
			System.Array.Copy(buffer, index + 1, buffer, index, size - index);
			buffer[size] = default(T);
		}

		/// <summary>
		/// Whether an equal entry is present.
		/// </summary>

		public bool Contains (T item) { return IndexOf(item) >= 0; }

		int IndexOf (T item)
		{
			var eq = System.Collections.Generic.EqualityComparer<T>.Default;
			for (int i = 0; i < size; ++i) if (eq.Equals(buffer[i], item)) return i;
			return -1;
		}

		/// <summary>
		/// Remove every entry.
		/// </summary>

		public void Clear ()
		{
			System.Array.Clear(buffer, 0, size);
			size = 0;
		}

		/// <summary>
		/// Copy of the entries as an array of exactly 'size' items.
		/// </summary>

		public T[] ToArray ()
		{
			T[] arr = new T[size];
			System.Array.Copy(buffer, arr, size);
			return arr;
		}

		/// <summary>
		/// Stable sort with the given comparison (insertion sort: lists here are short).
		/// </summary>

		public void Sort (CompareFunc comparer)
		{
			for (int i = 1; i < size; ++i)
			{
				T v = buffer[i];
				int j = i - 1;
				for (; j >= 0 && comparer(buffer[j], v) > 0; --j) buffer[j + 1] = buffer[j];
				buffer[j + 1] = v;
			}
		}
	}
}
