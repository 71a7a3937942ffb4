/*
 * Static pools of reusable objects keyed by type; array renting is handed to CustomArrayPool. As
 * in ObjectPool, types tied to a collectible load context use per-context dictionaries that are
 * held weakly and tracked by weak references, so Show and GC can reach them. All other types share
 * s_Pools. The lookup locks the dictionary, and each pool then locks its own stack. Take and the
 * typed Release overloads create a pool on first use. The untyped Release overloads only return
 * values to a pool that already exists.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text;

namespace ETModel
{
public class Pools
{
	private static readonly ConditionalWeakTable<AssemblyLoadContext, Dictionary<Type, IPool>> s_CollectiblePools = new();
	private static readonly List<WeakReference<Dictionary<Type, IPool>>> s_CollectiblePoolReferences = new();
	/// <summary>
	/// Caps the number of idle objects kept per pool. It is read on each release, so a change
	/// affects later releases only.
	/// </summary>
	public static int PoolSize = 100;
	private static readonly Dictionary<Type, IPool> s_Pools = new Dictionary<Type, IPool>();

	private static Dictionary<Type, IPool> CreateCollectiblePools(AssemblyLoadContext _)
	{
		Dictionary<Type, IPool> pools = new Dictionary<Type, IPool>();
		lock (s_CollectiblePoolReferences)
		{
			s_CollectiblePoolReferences.Add(new WeakReference<Dictionary<Type, IPool>>(pools));
		}

		return pools;
	}

	/// <summary>
	/// Collects the per-context dictionaries still alive and prunes dead weak references, iterating
	/// backwards so that RemoveAt is safe.
	/// </summary>
	private static List<Dictionary<Type, IPool>> GetAliveCollectiblePools()
	{
		List<Dictionary<Type, IPool>> pools = new List<Dictionary<Type, IPool>>();
		lock (s_CollectiblePoolReferences)
		{
			for (int i = s_CollectiblePoolReferences.Count - 1; i >= 0; i--)
			{
				if (!s_CollectiblePoolReferences[i].TryGetTarget(out var collectibleStaticPools))
				{
					s_CollectiblePoolReferences.RemoveAt(i);
					continue;
				}

				pools.Add(collectibleStaticPools);
			}
		}

		return pools;
	}

	internal static void RemoveCollectiblePools(AssemblyLoadContext loadContext)
	{
		if (loadContext != null)
		{
			s_CollectiblePools.Remove(loadContext);
		}
	}

	private static void ResolvePools(Type type, ref Dictionary<Type, IPool> pools)
	{
		AssemblyLoadContext loadContext = CollectibleTypeContext.Get(type);
		if (loadContext != null)
		{
			// GetValue creates and registers a per-context dictionary the first time a type from
			// that context is pooled.
			pools = s_CollectiblePools.GetValue(loadContext, CreateCollectiblePools);
		}
	}
	
	private static void AppendPoolInfo(StringBuilder builder)
	{
		foreach (var p in GetAliveCollectiblePools())
		{
			lock (p)
			{
				foreach(var item in p)
				{
					builder.AppendLine(item.Value.ToString());
				}
			}
		}
	}

	private static void CollectPools(GCCollectionMode mode)
	{
		foreach (var p in GetAliveCollectiblePools())
		{
			lock (p)
			{
				foreach (var item in p)
				{
					item.Value.GC(mode);
				}
			}
		}
	}

	private static Dictionary<Type, IPool> GetPools(Type type)
	{
		Dictionary<Type, IPool> dictionary = s_Pools;
		ResolvePools(type, ref dictionary);

		return dictionary;
	}
	public static T[] GetArray<T>(int minLength)
	{
		return CustomArrayPool<T>.Instance.Rent(minLength);
	}

	public static void Resize<T>(ref T[] array, int length)
	{
		CustomArrayPool<T>.Instance.Resize(ref array, length);
	}

	public static void Release<T>(T[] array)
	{
		CustomArrayPool<T>.Instance.Return(array, true);
	}

	public static List<T> GetList<T>()
	{
		var type = typeof(List<T>);

		Dictionary<Type, IPool> dictionary = GetPools(type);

		IPool pool = null;
		lock (dictionary)
		{
			if (!dictionary.TryGetValue(type, out pool))
			{
				// Lists are cleared when released, so each list handed out by GetList starts
				// empty.
				pool = new APool<List<T>>(v =>
				{
					v.Clear();
				});
				dictionary[type] = pool;
			}
		}
		return (List<T>)pool.Take();
	}

	public static void Release<T>(List<T> value)
	{
		// A null value is ignored; any other list creates its pool if needed, so releasing before
		// any GetList still stores it.
		if (value == null) return;

		Type type = typeof(List<T>);

		Dictionary<Type, IPool> dictionary = GetPools(type);

		IPool pool = null;
		lock (dictionary)
		{
			if (!dictionary.TryGetValue(type, out pool))
			{
				pool = new APool<List<T>>(v =>
				{
					v.Clear();
				});
				dictionary[type] = pool;
			}
		}
		pool.Release(value);
	}

	public static Queue<T> GetQueue<T>()
	{
		var type = typeof(Queue<T>);

		Dictionary<Type, IPool> dictionary = GetPools(type);

		IPool pool = null;
		lock (dictionary)
		{
			if (!dictionary.TryGetValue(type, out pool))
			{
				// Queues are cleared on release, so GetQueue always returns an empty queue.
				pool = new APool<Queue<T>>(v =>
				{
					v.Clear();
				});
				dictionary[type] = pool;
			}
		}
		return (Queue<T>)pool.Take();
	}

	public static void Release<T>(Queue<T> value)
	{
		if (value == null) return;

		Type type = typeof(Queue<T>);

		Dictionary<Type, IPool> dictionary = GetPools(type);
		IPool pool = null;
		lock (dictionary)
		{
			if (!dictionary.TryGetValue(type, out pool))
			{
				pool = new APool<Queue<T>>(v =>
				{
					v.Clear();
				});
				dictionary[type] = pool;
			}
		}
		pool.Release(value);
	}

	public static Dictionary<K, V> GetDict<K, V>()
	{
		var type = typeof(Dictionary<K, V>);

		Dictionary<Type, IPool> dictionary = GetPools(type);

		IPool pool = null;
		lock (dictionary)
		{
			if (!dictionary.TryGetValue(type, out pool))
			{
				// Dictionaries are cleared on release, so GetDict always returns an empty
				// dictionary.
				pool = new APool<Dictionary<K, V>>(v =>
				{
					v.Clear();
				});
				dictionary[type] = pool;
			}
		}
		return (Dictionary<K, V>)pool.Take();
	}

	public static void Release<K, V>(Dictionary<K, V> value)
	{
		if (value == null) return;

		var type = typeof(Dictionary<K, V>);
		Dictionary<Type, IPool> dictionary = GetPools(type);

		IPool pool = null;
		lock (dictionary)
		{
			if (!dictionary.TryGetValue(type, out pool))
			{
				pool = new APool<Dictionary<K, V>>(v =>
				{
					v.Clear();
				});
				dictionary[type] = pool;
			}
		}
		pool.Release(value);
	}

	public static T Take<T>(Action<T> onRelease = null) where T : class, new()
	{
		Type type = typeof(T);

		Dictionary<Type, IPool> dictionary = GetPools(type);

		IPool pool = null;
		lock (dictionary)
		{
			// onRelease is stored only when this call creates the pool; callbacks passed on later
			// calls are ignored.
			if (!dictionary.TryGetValue(type, out pool))
			{
				pool = new APool<T>(onRelease);
				dictionary[type] = pool;
			}
		}
		return (T)pool.Take();
	}

	public static object Take(Type type)
	{
		Dictionary<Type, IPool> dictionary = GetPools(type);

		IPool pool = null;
		lock (dictionary)
		{
			if (!dictionary.TryGetValue(type, out pool))
			{
				// The non-generic pool has no release callback, so objects come back in whatever
				// state they were released in.
				pool = new APool(type);
				dictionary[type] = pool;
			}
		}
		return pool.Take();
	}

	public static object New(Type type)
	{
		return Activator.CreateInstance(type);
	}

	public static void Release(Type type, object value)
	{
		if (value == null) return;
		
		Dictionary<Type, IPool> dictionary = GetPools(type);

		IPool pool = null;

		lock (dictionary)
		{
			// No pool is created here; if none exists for the type, the value is simply dropped.
			dictionary.TryGetValue(type, out pool);
		}

		if (pool != null)
		{
			pool.Release(value);
		}
	}

	public static void Release(object value)
	{
		if (value == null) return;

		// Keys on the runtime type, which matches the key used by GetList, GetQueue and GetDict
		// for those exact collection types.
		Type type = value.GetType();

		Dictionary<Type, IPool> dictionary = GetPools(type);

		IPool pool = null;

		lock (dictionary)
		{
			dictionary.TryGetValue(type, out pool);
		}

		if (pool != null)
		{
			pool.Release(value);
		}
	}

	public static string Show()
	{
		StringBuilder builder = new StringBuilder();

		// Shared pools are listed first, then the collectible ones, one line per pool in the
		// format of APool.ToString.
		lock (s_Pools)
		{
			foreach (var item in s_Pools)
			{
				builder.AppendLine(item.Value.ToString());
			}
		}

		AppendPoolInfo(builder);
		return builder.ToString();
	}

	public static string Show(Type type)
	{
		Dictionary<Type, IPool> dictionary = GetPools(type);

		lock (dictionary)
		{
			if (dictionary.TryGetValue(type, out IPool pool))
			{
				return pool.ToString();
			}
		}

		// Returns null when nothing has created a pool for the type yet.
		return null;
	}

	public static void GC(GCCollectionMode mode = GCCollectionMode.Default)
	{
		lock (s_Pools)
		{
			foreach (var item in s_Pools)
			{
				item.Value.GC(mode);
			}
		}

		CollectPools(mode);
	}

	public static void GC(Type type, GCCollectionMode mode = GCCollectionMode.Default)
	{
		Dictionary<Type, IPool> dictionary = GetPools(type);

		lock (dictionary)
		{
			if (dictionary.TryGetValue(type, out IPool pool))
			{
				pool.GC(mode);
			}
		}
	}

	public static void GCList<T>(GCCollectionMode mode = GCCollectionMode.Default)
	{
		GC(typeof(List<T>), mode);
	}

	public static void GCQueue<T>(GCCollectionMode mode = GCCollectionMode.Default)
	{
		GC(typeof(Queue<T>), mode);
	}

	public static void GCDict<K, V>(GCCollectionMode mode = GCCollectionMode.Default)
	{
		GC(typeof(Dictionary<K, V>), mode);
	}

	private abstract class IPool
	{
		/// <summary>
		/// Counts takes minus releases, and it is decremented even when a released value is dropped
		/// for exceeding PoolSize.
		/// </summary>
		protected int m_UsedCount;

		public int Count
		{
			get { return m_Stack.Count; }
		}
		public int UsedCount
		{
			get { return m_UsedCount; }
		}
		/// <summary>
		/// Used as a stack: Take removes the last element, and Release appends.
		/// </summary>
		protected readonly List<object> m_Stack = new List<object>();

		public abstract object Take();
		public abstract void Release(object value);

		public abstract void GC(GCCollectionMode mode);
	}

	private class APool : IPool
	{
		protected Type m_Type;
		public APool(Type type)
		{
			m_Type = type;
		}
		public override object Take()
		{
			lock (m_Stack)
			{
				m_UsedCount++;

				int count = m_Stack.Count;
				object first = null;

				if (count == 0)
					first = Activator.CreateInstance(m_Type);
				else
				{
					int last = count - 1;
					first = m_Stack[last];
					m_Stack.RemoveAt(last);
				}
				return first;
			}
		}

		public override void Release(object value)
		{
			if (value == null) return;
			lock (m_Stack)
			{
				m_UsedCount--;
				// With PoolSize 100 and 100 idle objects, the value is not stored, but UsedCount
				// was still decremented.
				if (Count >= PoolSize) return;
				m_Stack.Add(value);
			}
		}

		public override void GC(GCCollectionMode mode)
		{
			lock (m_Stack)
			{
				switch(mode)
				{
					// Forced empties the stack. Optimized keeps the first half: 5 idle objects
					// give half 2, so 3 are removed and 2 stay. Every other mode keeps only the
					// oldest object.
					case GCCollectionMode.Forced:
						m_Stack.Clear();
						break;
					case GCCollectionMode.Optimized:
						int length = m_Stack.Count;
						if(length > 1)
						{
							var half = length / 2;
							m_Stack.RemoveRange(half, length - half);
						}
						break;
					default:
						var count = m_Stack.Count;
						if (count > 1)
						{
							m_Stack.RemoveRange(1, count - 1);
						}
						break;
				}
			}
		}

		public override string ToString()
		{
			return $"{m_Type.Name}: Used({UsedCount}), Available({Count})";
		}
	}

	private class APool<T> : APool where T : class, new()
	{
		protected Action<T> m_OnRelease;

		/// <summary>
		/// Passes typeof(T) to the base, so an empty pool creates new instances through Activator.
		/// </summary>
		public APool(Action<T> onRelease = null) : base(typeof(T))
		{
			m_OnRelease = onRelease;
		}

		public override void Release(object value)
		{
			if (value == null) return;
			lock (m_Stack)
			{
				m_UsedCount--;
				if (Count >= PoolSize) return;
				// The callback runs only for values that will be kept, after the capacity check
				// and while the stack is locked.
				m_OnRelease?.Invoke((T)value);
				m_Stack.Add(value);
			}
		}
	}
}
}
