/*
 * Collection helpers: null-aware adding and uniqueness checks, linear searches that return an
 * index or -1, reflection checks for dictionary types and for a constructor taking an IEnumerable
 * of an item type, and conversion of nested lists into a rectangular multidimensional array.
 * ToMultiDimensionalArray sizes the array with GetDimensions, which follows the first element at
 * each level. CopyToArray then walks every index combination recursively, using GetElement to read
 * the matching nested element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal static class CollectionExtensions
{
	public static bool IsNullOrEmpty<T>(ICollection<T> collection)
	{
		return collection == null || collection.Count == 0;
	}

	public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
	{
		if (list == null)
		{
			// A null list throws, while a null items sequence is ignored and leaves the list
			// unchanged.
			throw new ArgumentNullException("Collection is null");
		}
		if (items != null)
		{
			foreach (T current in items)
			{
				list.Add(current);
			}
		}
	}

	public static bool IsDictionaryType(Type type)
	{
		ArgumentGuard.NotNull(type, "type");
		if (typeof(IDictionary).IsAssignableFrom(type))
		{
			return true;
		}
		// Catches types that implement only the generic IDictionary<,> and not the non-generic
		// IDictionary.
		if (ConstructorCache.ImplementsGenericDefinition(type, typeof(IDictionary<, >)))
		{
			return true;
		}
		return false;
	}

	public static ConstructorInfo FindEnumerableConstructor(Type type, Type itemType)
	{
		IList<ParameterInfo> list;
		Type enumerableType = typeof(IEnumerable<>).MakeGenericType(new Type[]
		{
			itemType
		});
		ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
		for (int i = 0; i < constructors.Length; i++)
		{
			ConstructorInfo constructorInfo = constructors[i];
			list = constructorInfo.GetParameters();
			// Returns the first public instance constructor with exactly one parameter that
			// accepts an IEnumerable<itemType>, such as List<int>(IEnumerable<int>) for itemType
			// int, or null if there is none.
			if (list.Count == 1 && enumerableType.IsAssignableFrom(list[0].ParameterType))
			{
				return constructorInfo;
			}
		}
		return null;
	}

	public static bool AddUnique<T>(this IList<T> list, T item)
	{
		return list.AddUniqueWith(item, EqualityComparer<T>.Default);
	}

	public static bool AddUniqueWith<T>(this IList<T> list, T item, IEqualityComparer<T> comparer)
	{
		// The check is a linear scan, so each add costs a pass over the list.
		if (list.ContainsItem(item, comparer))
		{
			return false;
		}
		list.Add(item);
		return true;
	}

	public static bool ContainsItem<TSource>(this IEnumerable<TSource> source, TSource value, IEqualityComparer<TSource> comparer)
	{
		// A null comparer falls back to the default equality for TSource.
		if (comparer == null)
		{
			comparer = EqualityComparer<TSource>.Default;
		}
		if (source == null)
		{
			throw new ArgumentNullException("source");
		}
		foreach (TSource current in source)
		{
			if (comparer.Equals(current, value))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds every item not already in the list and returns false if at least one was already
	/// present. The list is changed either way, and later items are also compared against items
	/// added earlier in this loop.
	/// </summary>
	public static bool ContainsAll<T>(this IList<T> list, IEnumerable<T> items, IEqualityComparer<T> comparer)
	{
		bool result = true;
		foreach (T current in items)
		{
			if (!list.AddUniqueWith(current, comparer))
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the zero-based position of the first element the predicate accepts, or -1 when none
	/// does or the source is empty.
	/// </summary>
	public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> func)
	{
		int index = 0;
		using (IEnumerator<T> enumerator = source.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (func(enumerator.Current))
				{
					return index;
				}
				index++;
			}
		}
		return -1;
	}

	public static int IndexOf<TSource>(this IEnumerable<TSource> source, TSource item, IEqualityComparer<TSource> comparer)
	{
		int index = 0;
		using (IEnumerator<TSource> enumerator = source.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (comparer.Equals(enumerator.Current, item))
				{
					return index;
				}
				index++;
			}
		}
		return -1;
	}

	/// <summary>
	/// Follows the first element down each level and records each count, so [[1,2,3],[4,5,6]] gives
	/// [2,3]. It stops at an empty list, recording 0, or at a non-list element, so only the first
	/// branch is measured.
	/// </summary>
	private static IList<int> GetDimensions(IList values)
	{
		IList<int> dimensions = new List<int>();
		IList currentList = values;
		for (; ; )
		{
			dimensions.Add(currentList.Count);
			if (currentList.Count == 0)
			{
				break;
			}
			object first = currentList[0];
			if (!(first is IList))
			{
				break;
			}
			currentList = (IList)first;
		}
		return dimensions;
	}

	/// <summary>
	/// indices is the position reached so far. When its length equals the rank, a leaf value is
	/// stored; otherwise the sublist at that position must have the next dimension's length, which
	/// rejects ragged input such as [[1,2],[3]].
	/// </summary>
	private static void CopyToArray(IList list, Array array, int[] indices)
	{
		int dimension = indices.Length;
		if (dimension == array.Rank)
		{
			array.SetValue(CollectionExtensions.GetElement(list, indices), indices);
			return;
		}
		int length = array.GetLength(dimension);
		if (((IList)CollectionExtensions.GetElement(list, indices)).Count != length)
		{
			throw new Exception("Irregular JSON array. Cannot deserialize into multidimensional array.");
		}
		// A new array per level lets each recursive call extend the prefix without changing the
		// caller's indices.
		int[] newIndices = new int[dimension + 1];
		for (int i = 0; i < dimension; i++)
		{
			newIndices[i] = indices[i];
		}
		for (int j = 0; j < array.GetLength(dimension); j++)
		{
			newIndices[dimension] = j;
			CollectionExtensions.CopyToArray(list, array, newIndices);
		}
	}

	/// <summary>
	/// With empty indices this returns the list itself, which is how the first CopyToArray call
	/// checks the outer list's count.
	/// </summary>
	private static object GetElement(IList list, int[] indices)
	{
		IList currentList = list;
		for (int i = 0; i < indices.Length; i++)
		{
			int index = indices[i];
			if (i == indices.Length - 1)
			{
				return currentList[index];
			}
			currentList = (IList)currentList[index];
		}
		return currentList;
	}

	public static Array ToMultiDimensionalArray(IList list, Type type, int arrayRank)
	{
		List<int> dimensions = CollectionExtensions.GetDimensions(list).ToList<int>();
		// Pads with zero-length dimensions when the data nests less deeply than the rank; an empty
		// list with rank 2 gives [0,0] and an empty 0x0 array.
		while (dimensions.Count < arrayRank)
		{
			dimensions.Add(0);
		}
		Array array = Array.CreateInstance(type, dimensions.ToArray<int>());
		CollectionExtensions.CopyToArray(list, array, new int[0]);
		return array;
	}
}
