/*
 * Loads Hotfix.dll from the application base directory into a new collectible AssemblyLoadContext
 * on each reload and registers it with Game.EventSystem. Each load first copies the DLL into its
 * own generation directory under a per-process ".hotfix" shadow folder. The newest context stays
 * current and the one before it is held as "previous" until UnloadHotfixAssembly strips its types
 * from TypeDescriptor, MongoDB BSON, Newtonsoft.Json, LitJson and model pool caches, unloads it,
 * and records it as a weak reference with its directory. Each UpdateHotfixUnload call that is due
 * sweeps those caches again. Once a context is collected and its directory is deleted, the record
 * is dropped.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Runtime.Serialization;
using System.Threading;
using MongoDB.Bson.Serialization;
using Newtonsoft.Json;

namespace ETModel
{
	public static class DllHelper
	{
		/// <summary>
		/// One freshly loaded generation. Context, assembly, shadow directory and shadow DLL path
		/// travel together, so a failed registration can unload and track exactly this generation.
		/// </summary>
		private sealed class LoadedHotfixGeneration
		{
			public AssemblyLoadContext LoadContext { get; }
			public Assembly Assembly { get; }
			public string ShadowDirectory { get; }
			public string AssemblyPath { get; }

			public LoadedHotfixGeneration
			(
				AssemblyLoadContext loadContext,
				Assembly assembly,
				string shadowDirectory,
				string assemblyPath
			)
			{
				this.LoadContext = loadContext;
				this.Assembly = assembly;
				this.ShadowDirectory = shadowDirectory;
				this.AssemblyPath = assemblyPath;
			}
		}

		/// <summary>
		/// Holds only a weak reference, so tracking does not keep the unloaded context alive; the
		/// shadow directory is deleted once the target has been collected.
		/// </summary>
		private sealed class UnloadedHotfixGeneration
		{
			public WeakReference<AssemblyLoadContext> LoadContext { get; }
			public string ShadowDirectory { get; }

			public UnloadedHotfixGeneration(WeakReference<AssemblyLoadContext> loadContext, string shadowDirectory)
			{
				this.LoadContext = loadContext;
				this.ShadowDirectory = shadowDirectory;
			}
		}

		/// <summary>
		/// After every tracked unload, UpdateHotfixUnload runs immediately, then twice more 5 s
		/// apart, then every 60 s. For example, passes run at t = 0, 5 and 10 s, and from t = 15 s
		/// the interval is 60 s.
		/// </summary>
		private const int UnloadCleanupFastPassCount = 3;
		private const long UnloadCleanupFastIntervalMs = 5000;
		private const long UnloadCleanupMonitorIntervalMs = 60000;

		private static readonly string sourceHotfixFile = Path.Combine(AppContext.BaseDirectory, "Hotfix.dll");
		private static readonly string hotfixShadowParentDirectory = Path.Combine(Path.GetDirectoryName(sourceHotfixFile), ".hotfix");
		/// <summary>
		/// Named "&lt;process id&gt;-&lt;guid&gt;". IsOfRunningProcess reads the number before the
		/// first '-' so that other live processes keep their folders.
		/// </summary>
		private static readonly string hotfixShadowProcessDirectory;
		/// <summary>
		/// Only ever incremented, so generation folders and context names within one process get
		/// rising numbers.
		/// </summary>
		private static long hotfixGenerationId;
		/// <summary>
		/// Null until the first successful registration; HotfixFile then falls back to the source
		/// DLL path.
		/// </summary>
		private static string currentHotfixFile;
		private static string currentShadowDirectory;
		private static string previousShadowDirectory;
		/// <summary>
		/// The only strong reference to the generation before the current one, kept until
		/// UnloadHotfixAssembly takes and clears it.
		/// </summary>
		private static AssemblyLoadContext previousAssemblyLoadContext;
		private static WeakReference<AssemblyLoadContext> lastContextWeakRef;
		/// <summary>
		/// Current context. The stale-key sweeps compare every type against it and do nothing while
		/// it is null.
		/// </summary>
		private static AssemblyLoadContext assemblyLoadContext;
		private static readonly List<UnloadedHotfixGeneration> unloadedGenerations = new List<UnloadedHotfixGeneration>();
		private static readonly object unloadMonitorLock = new object();
		/// <summary>
		/// Running total of tracked unloads; nothing here decrements it, so it counts every unload
		/// ever made.
		/// </summary>
		private static long unloadedContextCount;
		/// <summary>
		/// These flags are ints so they can go through Volatile and Interlocked; 1 means true.
		/// </summary>
		private static int hasPendingUnloadCleanup;
		private static int remainingFastUnloadCleanupPasses;
		private static long nextUnloadCleanupTick;
		private static int hotfixPdbLoadingEnabled = 1;
		private static int hotfixEmbeddedPdbEnabled = 1;

		public static string HotfixFile => Volatile.Read(ref currentHotfixFile) ?? sourceHotfixFile;

		static DllHelper()
		{
			// The process folder is created before the sweep of old folders, and the sweep skips
			// it by name, so this process's own folder survives.
			Directory.CreateDirectory(hotfixShadowParentDirectory);
			hotfixShadowProcessDirectory = Path.Combine(hotfixShadowParentDirectory, $"{Environment.ProcessId}-{Guid.NewGuid():N}");
			Directory.CreateDirectory(hotfixShadowProcessDirectory);
			CleanupStaleShadowProcessDirectories();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RegisterModelAssembly()
		{
			// The model assembly is the one that declares Game, and it is registered under the key
			// "ETModel".
			Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
		}

		// 生成一个新的程序集版本
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LoadAndRegisterHotfixAssembly()
		{
			// The path is published before registration and restored if Add throws, so HotfixFile
			// names the new shadow copy only once registration has gone through.
			LoadedHotfixGeneration generation = LoadHotfixAssembly();
			string previousHotfixFile = Volatile.Read(ref currentHotfixFile);
			Volatile.Write(ref currentHotfixFile, generation.AssemblyPath);

			try
			{
				Game.EventSystem.Add("ETHotfix", generation.Assembly);
			}
			catch
			{
				// On failure the new context is unloaded and queued for cleanup, while the current
				// and previous generations are left untouched; the exception is rethrown.
				Volatile.Write(ref currentHotfixFile, previousHotfixFile);
				generation.LoadContext.Unload();
				TrackUnloadedGeneration(generation.LoadContext, null, generation.ShadowDirectory);
				throw;
			}

			// Only one previous generation is held at a time; a second load before
			// UnloadHotfixAssembly replaces the one held here.
			if (assemblyLoadContext != null)
			{
				previousAssemblyLoadContext = assemblyLoadContext;
				previousShadowDirectory = currentShadowDirectory;
				lastContextWeakRef = new WeakReference<AssemblyLoadContext>(previousAssemblyLoadContext, trackResurrection: false);
			}

			assemblyLoadContext = generation.LoadContext;
			currentShadowDirectory = generation.ShadowDirectory;
		}

		private static LoadedHotfixGeneration LoadHotfixAssembly()
		{
			// Both flags are read once, so a toggle made during this load cannot mix the two
			// loading modes.
			bool pdbLoadingEnabled = IsHotfixPdbLoadingEnabled;
			bool embeddedPdbDebugInformationEnabled = IsHotfixEmbeddedPdbEnabled;
			// The bytes are read once and used for both the shadow copy and the stream load, so
			// both come from the same read of the source file.
			byte[] assemblyBytes = File.ReadAllBytes(sourceHotfixFile);
			// Example: the 12th load gives "generation-000012-" followed by 32 hex digits, because
			// D6 pads the counter to six digits.
			string generationDirectory = Path.Combine(
				hotfixShadowProcessDirectory,
				$"generation-{Interlocked.Increment(ref hotfixGenerationId):D6}-{Guid.NewGuid():N}"
			);
			string shadowAssemblyPath = Path.Combine(generationDirectory, "Hotfix.dll");

			Directory.CreateDirectory(generationDirectory);
			try
			{
				File.WriteAllBytes(shadowAssemblyPath, assemblyBytes);

				string sourcePdbPath = Path.ChangeExtension(sourceHotfixFile, ".pdb");
				// A separate .pdb is copied only when PDB loading is on, embedded PDB is off, and
				// the file exists next to the source DLL.
				if (pdbLoadingEnabled && !embeddedPdbDebugInformationEnabled && File.Exists(sourcePdbPath))
				{
					File.WriteAllBytes(Path.ChangeExtension(shadowAssemblyPath, ".pdb"), File.ReadAllBytes(sourcePdbPath));
				}
			}
			catch
			{
				// A partially written generation folder is removed before rethrowing, so a failed
				// copy leaves nothing to track.
				TryDeleteShadowDirectory(generationDirectory);
				throw;
			}

			AssemblyLoadContext loadContext = new AssemblyLoadContext($"Hotfix-{Volatile.Read(ref hotfixGenerationId):D6}", isCollectible: true);
			try
			{
				Assembly assembly;
				// With PDB loading on, the assembly is loaded from the shadow path, where its .pdb
				// sits beside it. Otherwise it is loaded from the in-memory bytes, and the shadow
				// file serves only as HotfixFile.
				if (pdbLoadingEnabled)
				{
					assembly = loadContext.LoadFromAssemblyPath(shadowAssemblyPath);
				}
				else
				{
					using (MemoryStream stream = new MemoryStream(assemblyBytes, writable: false))
					{
						assembly = loadContext.LoadFromStream(stream);
					}
				}

				return new LoadedHotfixGeneration(loadContext, assembly, generationDirectory, shadowAssemblyPath);
			}
			catch
			{
				// A context that failed to load is still unloaded and tracked, so its generation
				// folder is deleted later.
				loadContext.Unload();
				TrackUnloadedGeneration(loadContext, null, generationDirectory);
				throw;
			}
		}

		private static void TrackUnloadedGeneration(AssemblyLoadContext loadContext, WeakReference<AssemblyLoadContext> weakReference, string shadowDirectory)
		{
			lock (unloadMonitorLock)
			{
				unloadedContextCount++;
				// A null weakReference means the caller has none to share, so a new one is created
				// around the context.
				unloadedGenerations.Add(new UnloadedHotfixGeneration(weakReference ?? new WeakReference<AssemblyLoadContext>(loadContext, trackResurrection: false), shadowDirectory));
				Volatile.Write(ref hasPendingUnloadCleanup, 1);
				// Every new unload restarts the three fast passes and sets the due tick to 0, so
				// the next UpdateHotfixUnload sweeps at once.
				Volatile.Write(ref remainingFastUnloadCleanupPasses, UnloadCleanupFastPassCount);
				Volatile.Write(ref nextUnloadCleanupTick, 0L);
			}
		}

		private static void CleanupStaleShadowProcessDirectories()
		{
			string[] directories;
			try
			{
				// If the parent folder cannot be listed, the stale sweep is skipped without error.
				directories = Directory.GetDirectories(hotfixShadowParentDirectory);
			}
			catch (IOException)
			{
				return;
			}
			catch (UnauthorizedAccessException)
			{
				return;
			}

			foreach (string directory in directories)
			{
				// Every directory under the parent except this process's own and those of processes
				// still running (named by their process id) is deleted. Delete failures are ignored.
				if (!string.Equals(directory, hotfixShadowProcessDirectory, StringComparison.OrdinalIgnoreCase) && !IsOfRunningProcess(directory))
				{
					TryDeleteShadowDirectory(directory);
				}
			}
		}

		private static bool IsOfRunningProcess(string directory)
		{
			try
			{
				// Example: "4321-ab…" parses to 4321. If no such process exists, GetProcessById
				// throws ArgumentException and the result is false. A name without a numeric
				// prefix is also false, so that folder is deleted.
				return int.TryParse(Path.GetFileName(directory).Split('-')[0], out int pid) && !Process.GetProcessById(pid).HasExited;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true when nothing is left to delete (a null or empty path, or a folder already
		/// gone) and false when the path lies outside the shadow parent or deletion fails. On
		/// false, callers keep the generation tracked and retry later.
		/// </summary>
		private static bool TryDeleteShadowDirectory(string directory)
		{
			if (string.IsNullOrEmpty(directory))
			{
				return true;
			}

			string fullPath = Path.GetFullPath(directory);
			// The separator is appended so that a sibling path such as ".hotfix2/x" cannot pass
			// the prefix test for ".hotfix".
			string shadowRoot = hotfixShadowParentDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!fullPath.StartsWith(shadowRoot, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			try
			{
				if (Directory.Exists(fullPath))
				{
					Directory.Delete(fullPath, true);
				}

				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		// 是否加载热重载代码的pdb文件
		public static bool IsHotfixPdbLoadingEnabled => Volatile.Read(ref hotfixPdbLoadingEnabled) != 0;

		/// <summary>
		/// Affects only loads made after the call; already loaded generations keep their mode.
		/// </summary>
		public static void SetHotfixPdbLoading(bool enabled)
		{
			Volatile.Write(ref hotfixPdbLoadingEnabled, enabled ? 1 : 0);
		}

		public static bool IsHotfixEmbeddedPdbEnabled => Volatile.Read(ref hotfixEmbeddedPdbEnabled) != 0;

		public static void SetHotfixEmbeddedPdb(bool enabled)
		{
			Volatile.Write(ref hotfixEmbeddedPdbEnabled, enabled ? 1 : 0);
		}

		//卸载上一次的热重载域
		public static void UnloadHotfixAssembly()
		{
			// The three fields are copied and nulled first, so this class drops its strong
			// reference before unloading. A second call finds null and does nothing.
			AssemblyLoadContext unloadContext = previousAssemblyLoadContext;
			WeakReference<AssemblyLoadContext> weakReference = lastContextWeakRef;
			string unloadShadowDirectory = previousShadowDirectory;
			previousAssemblyLoadContext = null;
			lastContextWeakRef = null;
			previousShadowDirectory = null;
			if (unloadContext != null)
			{
				// The assemblies are copied into a list before Unload, and this list is used for
				// the cache passes both before and after it.
				List<Assembly> unloadingAssemblies = new List<Assembly>(unloadContext.Assemblies);
				foreach (Assembly unloadingAssembly in unloadingAssemblies)
				{
					// Caches are cleared while the assemblies are still loaded, so their types can
					// still be enumerated and refreshed.
					ClearTypeDescriptorCaches(unloadingAssembly);
					ClearMongoTypeCaches(unloadingAssembly);
				}

				ClearNewtonsoftTypeCaches();
				ClearLitJsonStaleTypeCaches();
				// Pool and clone caches are split by context, and only the parts tied to this
				// context are dropped.
				RemoveModelPoolPartitions(unloadContext);
				unloadContext.Unload();
				TrackUnloadedGeneration(unloadContext, weakReference, unloadShadowDirectory);

				// After a collection and finalizers have run, the same cache pass runs again, so
				// entries added since the first pass are dropped too; a final collection follows.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				foreach (Assembly unloadingAssembly in unloadingAssemblies)
				{
					ClearTypeDescriptorCaches(unloadingAssembly);
					ClearMongoTypeCaches(unloadingAssembly);
				}

				ClearNewtonsoftTypeCaches();
				ClearLitJsonStaleTypeCaches();
				GC.Collect();
			}

		}
		// AssemblyLoadContext 封装了程序集卸载之后释放托管代码和加载的本机DLL，已确认有些类以静态缓存的形式引用热重载代码，所以这里要清缓存
		
		// btw.不要长期保存 AssemblyLoadContext 的引用，因为这个引用会阻止程序集的卸载
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void UpdateHotfixUnload()
		{
			// Cheap exit when nothing is pending.
			if (Volatile.Read(ref hasPendingUnloadCleanup) == 0)
			{
				return;
			}

			long now = Environment.TickCount64;
			if (now < Volatile.Read(ref nextUnloadCleanupTick))
			{
				return;
			}

			// The next due tick is written before the sweep, so a slow sweep cannot make the next
			// call run early.
			bool fastPass = Volatile.Read(ref remainingFastUnloadCleanupPasses) > 0;
			Volatile.Write(ref nextUnloadCleanupTick, now + (fastPass ? UnloadCleanupFastIntervalMs : UnloadCleanupMonitorIntervalMs));
			// Fast passes are used up, and collections forced, only when generations are still
			// tracked; once the list empties, the pending flag is already cleared.
			if (ClearPendingHotfixCaches())
			{
				if (fastPass)
				{
					Interlocked.Decrement(ref remainingFastUnloadCleanupPasses);
					GC.Collect();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ClearPendingHotfixCaches()
		{
			List<AssemblyLoadContext> pendingContexts = new List<AssemblyLoadContext>();
			lock (unloadMonitorLock)
			{
				// The list is walked backwards so that RemoveAt does not shift entries that have
				// not been visited yet.
				for (int i = unloadedGenerations.Count - 1; i >= 0; i--)
				{
					UnloadedHotfixGeneration generation = unloadedGenerations[i];
					if (generation.LoadContext.TryGetTarget(out AssemblyLoadContext loadContext))
					{
						// Living contexts are gathered while the lock is held, and their pools are
						// then cleared outside it.
						pendingContexts.Add(loadContext);
					}
					else if (TryDeleteShadowDirectory(generation.ShadowDirectory))
					{
						unloadedGenerations.RemoveAt(i);
					}
				}

				if (unloadedGenerations.Count == 0)
				{
					Volatile.Write(ref hasPendingUnloadCleanup, 0);
					return false;
				}
			}

			// These sweeps run without the lock. Every stale-key sweep after this judges types
			// against the current context, not the pending ones.
			foreach (AssemblyLoadContext loadContext in pendingContexts)
			{
				RemoveModelPoolPartitions(loadContext);
			}

			ClearTypeDescriptorStaleKeys();
			ClearMongoStaleTypeCaches();
			ClearNewtonsoftTypeCaches();
			ClearLitJsonStaleTypeCaches();
			return true;
		}

		// 只移除绑定到已卸载Hotfix程序集的池分区，ETModel 模块池保持复用。
		private static void RemoveModelPoolPartitions(AssemblyLoadContext loadContext)
		{
			// The context is passed to each pool owner, and each one removes its own partition for
			// it.
			Pools.RemoveCollectiblePools(loadContext);
			Game.ObjectPool.RemoveCollectibleDictionary(loadContext);
			ObjectCloner.Internal.DeepCloneInternal.RemoveCollectibleTypeCache(loadContext);
		}

		// 某些模块还保留全局缓存和第三方库缓存会引用了热重载代码，所以在重载后的下一帧停止引用旧缓存
		private static void ClearNewtonsoftTypeCaches()
		{
			// Every static field of every Newtonsoft type is searched for ThreadSafeStore
			// instances. One visited set, compared by reference, is shared across all the
			// searches, so a store reachable by two paths is swept only once.
			Assembly newtonsoftAssembly = typeof(JsonConvert).Assembly;
			HashSet<object> visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
			foreach (Type type in newtonsoftAssembly.GetTypes())
			{
				ClearNewtonsoftStores(type, null, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, visited, 2);
			}

			// The closed CachedAttributeGetter<T> types are built with MakeGenericType so that
			// their static fields can be read. If the definition cannot be found by name, this
			// part is skipped.
			Type cachedAttributeGetterDefinition = newtonsoftAssembly.GetType("Newtonsoft.Json.Serialization.CachedAttributeGetter`1");
			if (cachedAttributeGetterDefinition == null)
			{
				return;
			}

			foreach (Type attributeType in newtonsoftAssembly.GetTypes())
			{
				if (typeof(Attribute).IsAssignableFrom(attributeType))
				{
					Type cachedAttributeGetterType = cachedAttributeGetterDefinition.MakeGenericType(attributeType);
					ClearNewtonsoftStores(cachedAttributeGetterType, null, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, visited, 2);
				}
			}

			// These attribute types are closed in as well because they come from outside the
			// Newtonsoft assembly, so the loop above would not reach them.
			Type[] serializationAttributeTypes =
			{
				typeof(SerializableAttribute),
				typeof(DataContractAttribute),
				typeof(DataMemberAttribute),
			};
			foreach (Type attributeType in serializationAttributeTypes)
			{
				Type cachedAttributeGetterType = cachedAttributeGetterDefinition.MakeGenericType(attributeType);
				ClearNewtonsoftStores(cachedAttributeGetterType, null, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, visited, 2);
			}
		}

		/// <summary>
		/// Depth bounds the walk. At 2 the static fields are read; at 1 the instance fields of
		/// objects found there; at 0 stores are still cleared but the walk descends no further.
		/// </summary>
		private static void ClearNewtonsoftStores(Type type, object owner, BindingFlags bindingFlags, HashSet<object> visited, int depth)
		{
			foreach (FieldInfo field in type.GetFields(bindingFlags))
			{
				object value;
				try
				{
					value = field.GetValue(owner);
				}
				catch (InvalidOperationException)
				{
					continue;
				}

				if (value == null || !visited.Add(value))
				{
					continue;
				}

				Type valueType = value.GetType();
				if (valueType.IsGenericType && valueType.GetGenericTypeDefinition().FullName == "Newtonsoft.Json.Utilities.ThreadSafeStore`2")
				{
					ClearNewtonsoftStore(value);
				}
				else if (depth > 0 && valueType.Assembly == type.Assembly && !valueType.IsPrimitive && valueType != typeof(string))
				{
					ClearNewtonsoftStores(valueType, value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, visited, depth - 1);
				}
			}
		}

		private static void ClearNewtonsoftStore(object store)
		{
			// If the _concurrentStore field is not found, the value is null and the sweep below
			// returns without doing anything.
			FieldInfo concurrentStoreField = store.GetType().GetField("_concurrentStore", BindingFlags.Instance | BindingFlags.NonPublic);
			object concurrentStore = concurrentStoreField?.GetValue(store);
			RemoveStaleCollectibleTypeKeys(concurrentStore);
		}

		private static void ClearTypeDescriptorCaches(Assembly assembly)
		{
			foreach (Type type in assembly.GetTypes())
			{
				// Each type is refreshed first. Then any type keys from this assembly's context
				// still left in the static tables are removed.
				TypeDescriptor.Refresh(type);
			}

			ClearTypeDescriptorCacheKeys(AssemblyLoadContext.GetLoadContext(assembly));
		}

		private static void ClearTypeDescriptorCacheKeys(AssemblyLoadContext loadContext)
		{
			// Internal fields are looked up by name, and any that are absent become a null table,
			// which is skipped.
			FieldInfo providerTypeTableField = typeof(TypeDescriptor).GetField("s_providerTypeTable", BindingFlags.NonPublic | BindingFlags.Static);
			RemoveAssemblyTypeKeys(providerTypeTableField?.GetValue(null), loadContext);

			FieldInfo initializedField = typeof(TypeDescriptor).GetField("s_defaultProviderInitialized", BindingFlags.NonPublic | BindingFlags.Static);
			RemoveAssemblyTypeKeys(initializedField?.GetValue(null), loadContext);
		}

		private static void ClearTypeDescriptorStaleKeys()
		{
			FieldInfo providerTypeTableField = typeof(TypeDescriptor).GetField("s_providerTypeTable", BindingFlags.NonPublic | BindingFlags.Static);
			RemoveStaleCollectibleTypeKeys(providerTypeTableField?.GetValue(null));

			FieldInfo initializedField = typeof(TypeDescriptor).GetField("s_defaultProviderInitialized", BindingFlags.NonPublic | BindingFlags.Static);
			RemoveStaleCollectibleTypeKeys(initializedField?.GetValue(null));
			// The provider table is also walked to its per-provider type data, and
			// ReflectTypeDescriptionProvider's static caches are swept by name.
			ClearTypeDescriptorProviderCaches(typeof(TypeDescriptor).GetField("s_providerTable", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null));

			Type reflectTypeDescriptionProviderType = typeof(TypeDescriptor).Assembly.GetType("System.ComponentModel.ReflectTypeDescriptionProvider");
			foreach (string fieldName in new[] { "s_propertyCache", "s_eventCache", "s_attributeCache", "s_extendedPropertyCache" })
			{
				FieldInfo field = reflectTypeDescriptionProviderType?.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Static);
				RemoveStaleCollectibleTypeKeys(field?.GetValue(null));
			}
		}

		private static void ClearTypeDescriptorProviderCaches(object providerTable)
		{
			if (!(providerTable is IDictionary dictionary))
			{
				return;
			}

			HashSet<object> visitedProviders = new HashSet<object>(ReferenceEqualityComparer.Instance);
			foreach (DictionaryEntry entry in dictionary)
			{
				object provider = entry.Value;
				// Each entry heads a chain linked through "Next". The "Provider" of each link has
				// its _typeData swept once, and visitedProviders stops a shared provider from
				// being swept twice.
				while (provider != null)
				{
					Type providerType = provider.GetType();
					FieldInfo providerField = providerType.GetField("Provider", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
					object reflectTypeDescriptionProvider = providerField?.GetValue(provider);
					if (reflectTypeDescriptionProvider != null && visitedProviders.Add(reflectTypeDescriptionProvider))
					{
						FieldInfo typeDataField = reflectTypeDescriptionProvider.GetType().GetField("_typeData", BindingFlags.NonPublic | BindingFlags.Instance);
						RemoveStaleCollectibleTypeKeys(typeDataField?.GetValue(reflectTypeDescriptionProvider));
					}

					FieldInfo nextField = providerType.GetField("Next", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
					provider = nextField?.GetValue(provider);
				}
			}
		}

		private static void ClearMongoTypeCaches(Assembly assembly)
		{
			ClearMongoTypeCaches(AssemblyLoadContext.GetLoadContext(assembly));
		}

		/// <summary>
		/// Removes only the type keys whose assembly lives in the given context. This runs before
		/// Unload, while that context is still known.
		/// </summary>
		private static void ClearMongoTypeCaches(AssemblyLoadContext loadContext)
		{
			Type bsonSerializerType = typeof(BsonSerializer);
			object provider = bsonSerializerType.GetField("__typeMappingSerializationProvider", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
			object providerMap = provider?.GetType().GetField("_serializerTypes", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(provider);
			RemoveAssemblyTypeKeys(providerMap, loadContext);

			object registry = bsonSerializerType.GetField("__serializerRegistry", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
			object registryCache = registry?.GetType().GetField("_cache", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(registry);
			RemoveAssemblyTypeKeys(registryCache, loadContext);

			object knownTypes = bsonSerializerType.GetField("__typesWithRegisteredKnownTypes", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
			RemoveAssemblyTypeKeys(knownTypes, loadContext);

			object classMaps = typeof(BsonClassMap).GetField("__classMaps", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
			RemoveAssemblyTypeKeys(classMaps, loadContext);
		}

		/// <summary>
		/// Unlike the per-context pass, this one also covers discriminator conventions and id
		/// generators, and the __discriminators table is pruned by value.
		/// </summary>
		private static void ClearMongoStaleTypeCaches()
		{
			Type bsonSerializerType = typeof(BsonSerializer);
			object provider = bsonSerializerType.GetField("__typeMappingSerializationProvider", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
			object providerMap = provider?.GetType().GetField("_serializerTypes", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(provider);
			RemoveStaleCollectibleTypeKeys(providerMap);

			object registry = bsonSerializerType.GetField("__serializerRegistry", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
			object registryCache = registry?.GetType().GetField("_cache", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(registry);
			RemoveStaleCollectibleTypeKeys(registryCache);

			object knownTypes = bsonSerializerType.GetField("__typesWithRegisteredKnownTypes", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
			RemoveStaleCollectibleTypeKeys(knownTypes);
			RemoveStaleCollectibleTypeKeys(bsonSerializerType.GetField("__discriminatorConventions", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null));
			RemoveStaleCollectibleTypeKeys(bsonSerializerType.GetField("__idGenerators", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null));
			RemoveStaleCollectibleTypeValues(bsonSerializerType.GetField("__discriminators", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null));

			object classMaps = typeof(BsonClassMap).GetField("__classMaps", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
			RemoveStaleCollectibleTypeKeys(classMaps);
		}

		private static void ClearLitJsonStaleTypeCaches()
		{
			Type jsonMapperType = typeof(LitJson.JsonMapper);
			// These LitJson tables are keyed by type, so their stale keys are removed directly.
			foreach (string propertyName in new[] { "array_metadata", "object_metadata", "type_properties", "custom_exporters_table" })
			{
				RemoveStaleCollectibleTypeKeys(jsonMapperType.GetField(propertyName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null));
			}

			foreach (string propertyName in new[] { "conv_ops", "custom_importers_table" })
			{
				// These two tables are swept at both levels: their own keys and the keys of each
				// nested table held as a value.
				object table = jsonMapperType.GetField(propertyName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
				RemoveStaleCollectibleTypeKeys(table);
				RemoveStaleCollectibleNestedTypeKeys(table);
			}
		}

		/// <summary>
		/// Works through reflection because the dictionary's generic types are unknown. Keys are
		/// first copied into a list so the collection is not changed while it is being enumerated.
		/// </summary>
		private static void RemoveAssemblyTypeKeys(object dictionary, AssemblyLoadContext loadContext)
		{
			if (dictionary == null || loadContext == null)
			{
				return;
			}

			object keysObject = dictionary.GetType().GetProperty("Keys", BindingFlags.Public | BindingFlags.Instance)?.GetValue(dictionary);
			if (!(keysObject is IEnumerable keys))
			{
				return;
			}

			List<object> removableKeys = new List<object>();
			foreach (object key in keys)
			{
				if (key is Type type && AssemblyLoadContext.GetLoadContext(type.Assembly) == loadContext)
				{
					removableKeys.Add(key);
				}
			}

			// A public two-parameter TryRemove is preferred, with null passed for its out slot.
			// Otherwise a non-generic IDictionary's Remove is used, and if neither exists nothing
			// is removed.
			MethodInfo tryRemove = null;
			foreach (MethodInfo method in dictionary.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (method.Name == nameof(ConcurrentDictionary<Type, object>.TryRemove) && method.GetParameters().Length == 2)
				{
					tryRemove = method;
					break;
				}
			}

			if (tryRemove == null)
			{
				if (dictionary is IDictionary legacyDictionary)
				{
					foreach (object key in removableKeys)
					{
						legacyDictionary.Remove(key);
					}
				}

				return;
			}

			foreach (object key in removableKeys)
			{
				tryRemove.Invoke(dictionary, new object[] { key, null });
			}
		}

		/// <summary>
		/// A key is stale if it names a type, member or parameter tied to a collectible assembly
		/// whose full name matches a current Hotfix assembly but lives in another context.
		/// </summary>
		private static void RemoveStaleCollectibleTypeKeys(object dictionary)
		{
			AssemblyLoadContext currentContext = assemblyLoadContext;
			if (dictionary == null || currentContext == null)
			{
				return;
			}

			HashSet<string> currentAssemblyNames = new HashSet<string>();
			foreach (Assembly assembly in currentContext.Assemblies)
			{
				currentAssemblyNames.Add(assembly.FullName);
			}

			object keysObject = dictionary.GetType().GetProperty("Keys", BindingFlags.Public | BindingFlags.Instance)?.GetValue(dictionary);
			if (!(keysObject is IEnumerable keys))
			{
				return;
			}

			List<object> removableKeys = new List<object>();
			foreach (object key in keys)
			{
				if (DependsOnStaleHotfixReference(key, currentContext, currentAssemblyNames))
				{
					removableKeys.Add(key);
				}
			}

			MethodInfo tryRemove = null;
			foreach (MethodInfo method in dictionary.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (method.Name == nameof(ConcurrentDictionary<Type, object>.TryRemove) && method.GetParameters().Length == 2)
				{
					tryRemove = method;
					break;
				}
			}

			if (tryRemove == null)
			{
				if (dictionary is IDictionary legacyDictionary)
				{
					foreach (object key in removableKeys)
					{
						legacyDictionary.Remove(key);
					}
				}

				return;
			}

			foreach (object key in removableKeys)
			{
				tryRemove.Invoke(dictionary, new object[] { key, null });
			}
		}

		private static bool DependsOnStaleHotfixReference(object value, AssemblyLoadContext currentContext, HashSet<string> currentAssemblyNames)
		{
			// A member maps to its declaring type and a parameter to its member's declaring type;
			// any other key gives null, which is never stale.
			Type type = value as Type;
			if (type == null)
			{
				MemberInfo member = value as MemberInfo;
				if (member != null)
				{
					type = member.DeclaringType;
				}
				else if (value is ParameterInfo parameter)
				{
					type = parameter.Member?.DeclaringType;
				}
			}

			return DependsOnStaleHotfixType(type, currentContext, currentAssemblyNames, new HashSet<Type>());
		}

		/// <summary>
		/// Each value is expected to be a collection of Types, and stale entries are removed
		/// through its public Remove(Type). Values without such a method, or that are not
		/// enumerable, are left unchanged.
		/// </summary>
		private static void RemoveStaleCollectibleTypeValues(object dictionary)
		{
			AssemblyLoadContext currentContext = assemblyLoadContext;
			if (dictionary == null || currentContext == null)
			{
				return;
			}

			HashSet<string> currentAssemblyNames = new HashSet<string>();
			foreach (Assembly assembly in currentContext.Assemblies)
			{
				currentAssemblyNames.Add(assembly.FullName);
			}

			object valuesObject = dictionary.GetType().GetProperty("Values", BindingFlags.Public | BindingFlags.Instance)?.GetValue(dictionary);
			if (!(valuesObject is IEnumerable values))
			{
				return;
			}

			foreach (object value in values)
			{
				if (!(value is IEnumerable subValues))
				{
					continue;
				}

				List<Type> removableValues = new List<Type>();
				foreach (object subValue in subValues)
				{
					if (subValue is Type type && DependsOnStaleHotfixType(type, currentContext, currentAssemblyNames, new HashSet<Type>()))
					{
						removableValues.Add(type);
					}
				}

				MethodInfo remove = value.GetType().GetMethod(nameof(List<Type>.Remove), BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(Type) }, null);
				if (remove == null)
				{
					continue;
				}

				foreach (Type type in removableValues)
				{
					remove.Invoke(value, new object[] { type });
				}
			}
		}

		private static void RemoveStaleCollectibleNestedTypeKeys(object dictionary)
		{
			if (dictionary == null)
			{
				return;
			}

			object valuesObject = dictionary.GetType().GetProperty("Values", BindingFlags.Public | BindingFlags.Instance)?.GetValue(dictionary);
			if (!(valuesObject is IEnumerable values))
			{
				return;
			}

			// The values are copied out first, because sweeping a nested table could otherwise
			// happen while the outer table is still being enumerated.
			List<object> nestedDictionaries = new List<object>();
			foreach (object value in values)
			{
				if (value != null)
				{
					nestedDictionaries.Add(value);
				}
			}

			foreach (object nestedDictionary in nestedDictionaries)
			{
				RemoveStaleCollectibleTypeKeys(nestedDictionary);
			}
		}

		/// <summary>
		/// Example: with Hotfix loaded in contexts A (old) and B (current), a Hotfix type from A
		/// gives true, while a type from B gives false. So do List&lt;T&gt; and T[] over A's types,
		/// through the generic argument or element checks. visited stops self-referencing generic
		/// types from recursing forever.
		/// </summary>
		private static bool DependsOnStaleHotfixType(Type type, AssemblyLoadContext currentContext, HashSet<string> currentAssemblyNames, HashSet<Type> visited)
		{
			if (type == null || !visited.Add(type))
			{
				return false;
			}

			Assembly assembly = type.Assembly;
			// A collectible assembly whose name is not among the current ones is not judged here.
			// Only its element type and generic arguments are checked.
			if (assembly.IsCollectible && currentAssemblyNames.Contains(assembly.FullName))
			{
				return AssemblyLoadContext.GetLoadContext(assembly) != currentContext;
			}

			if (type.HasElementType && DependsOnStaleHotfixType(type.GetElementType(), currentContext, currentAssemblyNames, visited))
			{
				return true;
			}

			if (!type.IsGenericType)
			{
				return false;
			}

			foreach (Type argument in type.GetGenericArguments())
			{
				if (DependsOnStaleHotfixType(argument, currentContext, currentAssemblyNames, visited))
				{
					return true;
				}
			}

			return false;
		}

		// 强制垃圾回收（用于调试）
		public static HotfixLoadContextStatus GetHotfixLoadContextStatus(bool forceCollection = false)
		{
			// Collect, run finalizers, collect again, so objects freed by finalizers are counted
			// as gone in the status.
			if (forceCollection)
			{
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}

			return CreateHotfixLoadContextStatus();
		}

		public static HotfixLoadContextStatus GetDetailedHotfixLoadContextStatus(bool forceCollection = false)
		{
			if (forceCollection)
			{
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}

			return CreateHotfixLoadContextStatus(includePrivateMemory: true);
		}

		public static HotfixLoadContextStatus GetCompactHotfixLoadContextStatus()
		{
			CompactManagedHeap();
			GC.WaitForPendingFinalizers();
			// The heap is compacted twice with finalizers run in between, so memory released by
			// finalizers is also compacted.
			CompactManagedHeap();
			return CreateHotfixLoadContextStatus(includePrivateMemory: true);
		}

		private static void CompactManagedHeap()
		{
			// 管理堆自身增长时，操作系统页表和工作集也会跟随增长。回收托管内存后
			// 立即压缩 LOH，才能同时下降默认托管诊断和 PrivateMemory/WorkingSet。
			GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, blocking: true, compacting: true);
		}

		private static HotfixLoadContextStatus CreateHotfixLoadContextStatus(bool includePrivateMemory = false)
		{
			long unloadedContexts;
			int aliveUnloadedContexts;
			lock (unloadMonitorLock)
			{
				unloadedContexts = unloadedContextCount;
				aliveUnloadedContexts = 0;
				// Applies the same pruning as ClearPendingHotfixCaches: collected generations
				// whose folders can be deleted are dropped, and the rest are counted as alive.
				for (int i = unloadedGenerations.Count - 1; i >= 0; i--)
				{
					UnloadedHotfixGeneration generation = unloadedGenerations[i];
					if (generation.LoadContext.TryGetTarget(out _))
					{
						aliveUnloadedContexts++;
					}
					else if (TryDeleteShadowDirectory(generation.ShadowDirectory))
					{
						unloadedGenerations.RemoveAt(i);
					}
				}

				if (unloadedGenerations.Count == 0)
				{
					Volatile.Write(ref hasPendingUnloadCleanup, 0);
				}
			}

			GCMemoryInfo gcMemoryInfo = GC.GetGCMemoryInfo();
			// Stays at -1 unless process private memory was requested.
			long privateMemoryBytes = -1L;
			if (includePrivateMemory)
			{
				using (Process currentProcess = Process.GetCurrentProcess())
				{
					privateMemoryBytes = currentProcess.PrivateMemorySize64;
				}
			}

			return new HotfixLoadContextStatus(
				unloadedContexts,
				aliveUnloadedContexts,
				GC.GetTotalMemory(forceFullCollection: false),
				Environment.WorkingSet,
				privateMemoryBytes,
				gcMemoryInfo.HeapSizeBytes,
				gcMemoryInfo.TotalCommittedBytes,
				gcMemoryInfo.FragmentedBytes,
				IsHotfixPdbLoadingEnabled,
				IsHotfixEmbeddedPdbEnabled);
		}

		// 获取对上一个 Hotfix 的弱引用（可用于检查是否已被回收）
		public static AssemblyLoadContext GetLastContext()
		{
			// UnloadHotfixAssembly nulls the weak reference, so after it runs this returns null
			// even while the unloaded context is still alive.
			if (lastContextWeakRef != null && lastContextWeakRef.TryGetTarget(out var ctx))
				return ctx;
			return null;
		}
	}
}
