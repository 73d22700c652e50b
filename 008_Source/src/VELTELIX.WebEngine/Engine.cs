using Host.Internal;
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace VELTELIX.WebEngine
{
	/// <summary>
	/// Represents a browser engine.
	/// </summary>
	public abstract class Engine : EngineInternals
	{
		/// <summary>
		/// Contains all engine instances and their IDs.
		/// </summary>
		private static Dictionary<int, Engine> enginesById = new Dictionary<int, Engine>();

		/// <summary>
		/// Contains all engine instances and their names.
		/// </summary>
		private static Dictionary<string, Engine> enginesByName = new Dictionary<string, Engine>();

		/// <summary>
		/// Cleans up disabled cache folders left by a previous cleanup attempt or by not shutting the process down cleanly.
		/// </summary>
		public static void CleanUpCacheFolders(string cacheFolder, CacheFolderCleanUpPolicy policy)
		{
			EngineSetting.InvokeStatic("CleanUpCacheFolders2", cacheFolder, policy);
		}

		/// <summary>
		/// Cleans up disabled cache folders left by a previous cleanup attempt or by not shutting the process down cleanly.
		/// </summary>
		public static void CleanUpCacheFolders(CacheFolderCleanUpPolicy policy)
		{
			CleanUpCacheFolders(null, policy);
		}

		/// <summary>
		/// The global counter for engine ID.
		/// </summary>
		private static int idCounter;

		/// <summary>
		/// Engine ID.
		/// </summary>
		private int id;

		/// <summary>
		/// The default engine.
		/// </summary>
		private static Engine defaultEngine;

		/// <summary>
		/// The sync lock.
		/// </summary>
		protected object stateLock = new object();

		internal static MessageHandler messageHandler;

		protected static int activeCount;

		/// <summary>
		/// Indicates whether the engine is the default engine.
		/// </summary>
		private bool isDefault;

		/// <summary>
		/// Indicates whether the engine can be restarted after stopping.
		/// </summary>
		private bool allowRestart;

		/// <summary>
		/// Blocks waiting for browser views to stop.
		/// </summary>
		private System.Threading.ManualResetEvent stoppedSignal = new System.Threading.ManualResetEvent(false);

		/// <summary>
		/// Blocks while the engine is busy.
		/// </summary>
		private System.Threading.ManualResetEvent idleSignal = new System.Threading.ManualResetEvent(true);

		/// <summary>
		/// The resources that are reset when the engine stops.
		/// </summary>
		private Dictionary<IResettable, string> resources = new Dictionary<IResettable, string>();

		/// <summary>
		/// Engine name.
		/// </summary>
		private string name;

		/// <summary>
		/// Engine options.
		/// 
		///             The options can be set only before calling Start method and can not be modified afterwards.
		/// 
		/// </summary>
		private EngineOptions options;

		/// <summary>
		/// The engine state.
		/// </summary>
		protected EngineState state;

		/// <summary>
		/// The version of the engine.
		/// </summary>
		protected string version;

		/// <summary>
		/// User specified data object.
		/// </summary>
		private object data;

		private EngineEventHandler startedHandler;

		private EngineEventHandler stoppedHandler;

		/// <summary>
		/// Indicates whether this assembly runs in 64-bit mode.
		/// </summary>
		public static bool IsX64 => true;

		/// <summary>
		/// Global data cache directory path. If not specified, VELTELIX.WebEngine will cache to the host application's directory.
		/// </summary>
		public abstract string CachePath { get; }

		public abstract CookieManager CookieManager { get; }

		internal abstract void StartEngine(WindowsIdentity user);

		internal abstract void ShutdownEngine(bool deleteCache, bool queued);

		internal abstract int[] QueryChildProcessIDs();

		internal abstract string GetHostVersion();

		internal abstract RecordEnvelope SendRequest(TypedRecordHandle request, ResponseCallback callback);

		internal abstract Cookie[] ReadCookies(string url, bool includeHttpOnly);

		internal abstract bool WriteCookie(string url, Cookie cookie);

		internal abstract void DeleteCookies(string url, string name);

		internal abstract void FlushCookieStore();

		/// <summary>
		/// Stops all engines when the process exits.
		/// </summary>
		internal static void RegisterShutdownHook()
		{
			CleanupRegistry.CleanupActions.Register(new VELTELIX.Base.Action(StopAll), CleanupRegistry.CleanupStage.Normal);
		}

		/// <summary>
		/// Returns all existing engine instances ordered by ID.
		/// </summary>
		public static Engine[] GetAll()
		{
			Engine[] engines = null;
			lock (typeof(Engine))
			{
				if (enginesById.Count > 0)
				{
					engines = new Engine[enginesById.Count];
					enginesById.Values.CopyTo(engines, 0);
				}
			}
			if (engines == null)
			{
				engines = new Engine[0];
			}
			Array.Sort(engines, (x, y) => x.id - y.id);
			return engines;
		}

		private static void StopAll()
		{
			Engine[] engines = GetAll();
			foreach (Engine engine in engines)
			{
				engine.Stop(false);
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		internal Engine(bool isDefaultEngine)
		{
			VELTELIX.Base.Runtime.SetNativeModule("VELTELIX.WebEngine.dll", IsX64);
			idCounter++;
			id = idCounter;
			options = EngineOptions.Default;
			isDefault = isDefaultEngine;
			if (!isDefaultEngine)
			{
				options = options.Clone();
			}
			options.engine = this;
		}

		/// <summary>
		/// Returns the default engine.
		/// </summary>
		public static Engine Default
		{
			get
			{
				if (defaultEngine != null)
				{
					return defaultEngine;
				}
				lock (typeof(Engine))
				{
					if (defaultEngine == null)
					{
						defaultEngine = CreateInternal("Default", null, true);
						defaultEngine.AllowRestart = true;
					}
					return defaultEngine;
				}
			}
		}

		/// <summary>
		/// Indicates whether the engine is the default engine.
		/// </summary>
		public bool IsDefault => isDefault;

		/// <summary>
		/// Indicates whether the engine can be restarted after stopping. The default value is false for user-created engine and true for the default engine.
		/// </summary>
		public bool AllowRestart
		{
			get
			{
				if (id == 1)
				{
					return true;
				}
				return allowRestart;
			}
			set
			{
				allowRestart = value;
			}
		}

		/// <summary>
		/// Engine ID. Default engine has ID 1.
		/// </summary>
		public int ID => id;

		/// <summary>
		/// The name of the engine.
		/// </summary>
		public string Name => name;

		/// <summary>
		/// Engine options.
		/// 
		///             The options can be set only before calling Start method and can not be modified afterwards.
		/// 
		/// </summary>
		public EngineOptions Options => options;

		/// <summary>
		/// The engine state.
		/// </summary>
		public EngineState State => state;

		/// <summary>
		/// The version of the engine.
		/// </summary>
		public string Version => version;

		/// <summary>
		/// User specified data object.
		/// </summary>
		public object Data => data;

		public event EngineEventHandler Started
		{
			add
			{
				EngineEventHandler engineEventHandler = startedHandler;
				EngineEventHandler engineEventHandler2;
				do
				{
					engineEventHandler2 = engineEventHandler;
					EngineEventHandler value2 = (EngineEventHandler)Delegate.Combine(engineEventHandler2, value);
					engineEventHandler = System.Threading.Interlocked.CompareExchange(ref startedHandler, value2, engineEventHandler2);
				}
				while (engineEventHandler != engineEventHandler2);
			}
			remove
			{
				EngineEventHandler engineEventHandler = startedHandler;
				EngineEventHandler engineEventHandler2;
				do
				{
					engineEventHandler2 = engineEventHandler;
					EngineEventHandler value2 = (EngineEventHandler)Delegate.Remove(engineEventHandler2, value);
					engineEventHandler = System.Threading.Interlocked.CompareExchange(ref startedHandler, value2, engineEventHandler2);
				}
				while (engineEventHandler != engineEventHandler2);
			}
		}

		public event EngineEventHandler Stopped
		{
			add
			{
				EngineEventHandler engineEventHandler = stoppedHandler;
				EngineEventHandler engineEventHandler2;
				do
				{
					engineEventHandler2 = engineEventHandler;
					EngineEventHandler value2 = (EngineEventHandler)Delegate.Combine(engineEventHandler2, value);
					engineEventHandler = System.Threading.Interlocked.CompareExchange(ref stoppedHandler, value2, engineEventHandler2);
				}
				while (engineEventHandler != engineEventHandler2);
			}
			remove
			{
				EngineEventHandler engineEventHandler = stoppedHandler;
				EngineEventHandler engineEventHandler2;
				do
				{
					engineEventHandler2 = engineEventHandler;
					EngineEventHandler value2 = (EngineEventHandler)Delegate.Remove(engineEventHandler2, value);
					engineEventHandler = System.Threading.Interlocked.CompareExchange(ref stoppedHandler, value2, engineEventHandler2);
				}
				while (engineEventHandler != engineEventHandler2);
			}
		}

		/// <summary>
		/// Creates a new engine with the specified name. All windows using the same
		/// instance can share cookies, cache and browsing history with one another.
		/// </summary>
		public static Engine Create(string name)
		{
			return CreateInternal(name, null, false);
		}

		/// <summary>
		/// Creates a named engine (not the default one) with a copy of the given options.
		/// </summary>
		internal static Engine CreateWithOptions(string engineName, EngineOptions engineOptions, bool isDefaultEngine)
		{
			Engine engine = CreateInternal(engineName, null, isDefaultEngine);
			if (engineOptions != null)
			{
				engine.options = engineOptions.Clone();
				engine.options.engine = engine;
			}
			return engine;
		}

		/// <summary>
		/// A short description of the engine for logs.
		/// </summary>
		internal string GetDescription()
		{
			return string.Format("ID={0} Name={1} {2}", id, name, GetHostVersion());
		}

		/// <summary>
		/// Whether the engine's process is killed when it does not exit on Stop (set for HTML to PDF engines).
		/// </summary>
		bool EngineInternals.KillOnStop
		{
			get { return killOnStop; }
			set { killOnStop = value; }
		}

		private bool killOnStop;

		string EngineInternals.EOAPIVarName
		{
			get { return options.EOAPIVarName; }
		}

		internal static Engine CreateInternal(string engineName, IdentityCache identityCache, bool isDefaultEngine)
		{
			lock (typeof(Engine))
			{
				Engine engine = EngineSetting.CreateEngine(identityCache, isDefaultEngine);
				if (string.IsNullOrEmpty(engineName))
				{
					engineName = $"Engine {engine.id}";
				}
				engine.name = engineName;
				enginesById[engine.id] = engine;
				enginesByName[engine.name] = engine;
				return engine;
			}
		}

		/// <summary>
		/// Returns an engine instance with the specified name.
		/// </summary>
		public static Engine FromName(string name, bool autoCreate)
		{
			lock (typeof(Engine))
			{
				Engine result = null;
				if (!enginesByName.TryGetValue(name, out result) && autoCreate)
				{
					result = Create(name);
				}
				return result;
			}
		}

		/// <summary>
		/// Returns an engine instance with the specified name.
		/// </summary>
		public static Engine FromName(string name)
		{
			return FromName(name, false);
		}

		/// <summary>
		/// Returns an existing engine instance with the specified ID.
		/// </summary>
		public static Engine FromID(int id)
		{
			lock (typeof(Engine))
			{
				Engine value = null;
				if (enginesById.TryGetValue(id, out value))
				{
					return value;
				}
				return null;
			}
		}

		/// <summary>
		/// Starts the engine.
		/// </summary>
		public void Start(WindowsIdentity user)
		{
			bool flag = false;
			try
			{
				while (true)
				{
					idleSignal.WaitOne();
					lock (stateLock)
					{
						if (state == EngineState.Stopped)
						{
							if (!AllowRestart)
							{
								ThrowEngineError("A browser engine can not be restarted when AllowRestart is set to false. Please create a new engine or set the engine's AllowRestart to true first.");
							}
							state = EngineState.Created;
						}
						flag = false;
						switch (state)
						{
						case EngineState.Created:
							idleSignal.Reset();
							state = EngineState.Starting;
							StartEngine(user);
							flag = true;
							break;
						case EngineState.Starting:
							continue;
						case EngineState.Running:
							return;
						case EngineState.Stopping:
							continue;
						case EngineState.Stopped:
							ThrowEngineError("Invalid state");
							continue;
						}
						if (flag)
						{
							break;
						}
					}
				}
				if (flag)
				{
					OnStarted();
				}
			}
			finally
			{
				lock (stateLock)
				{
					if (state == EngineState.Starting)
					{
						if (flag)
						{
							state = EngineState.Running;
						}
						else
						{
							state = EngineState.Created;
							ShutdownEngine(false, false);
						}
						idleSignal.Set();
					}
				}
			}
		}

		/// <summary>
		/// Starts the engine.
		/// </summary>
		public void Start()
		{
			Start(null);
		}

		/// <summary>
		/// Throws the specified exception.
		/// </summary>
		protected void ThrowEngineError(string message)
		{
			Logger.Log("Engine exception:" + message);
			throw new Exception(message);
		}

		/// <summary>
		/// Stops the engine.
		/// </summary>
		/// <param name="deleteCache">Indicates whether the cache folder should be deleted.</param>
		public void Stop(bool deleteCache)
		{
			StopCore(deleteCache, false);
		}

		private void StopCore(bool deleteCache, bool queued)
		{
			Engine value = null;
			lock (typeof(Engine))
			{
				if (enginesById.TryGetValue(id, out value) && !AllowRestart)
				{
					enginesById.Remove(id);
					enginesByName.Remove(name);
				}
			}
			if (queued)
			{
				stoppedSignal.Set();
			}
			else
			{
				lock (resources)
				{
					foreach (IResettable key in resources.Keys)
					{
						key.Reset();
					}
				}
			}
			bool flag = false;
			try
			{
				while (true)
				{
					idleSignal.WaitOne();
					flag = false;
					lock (stateLock)
					{
						switch (state)
						{
						case EngineState.Created:
							state = EngineState.Stopped;
							return;
						case EngineState.Starting:
							continue;
						case EngineState.Running:
							idleSignal.Reset();
							state = EngineState.Stopping;
							ShutdownEngine(deleteCache, queued);
							flag = true;
							break;
						case EngineState.Stopping:
							continue;
						case EngineState.Stopped:
							return;
						}
						if (flag)
						{
							break;
						}
					}
				}
				stoppedSignal.WaitOne();
				if (flag)
				{
					OnStopped();
				}
			}
			finally
			{
				lock (stateLock)
				{
					if (state == EngineState.Stopping)
					{
						state = EngineState.Stopped;
						idleSignal.Set();
					}
				}
			}
		}

		private void OnStarted()
		{
			RaiseEvent(true);
		}

		private void OnStopped()
		{
			RaiseEvent(false);
		}

		private void RaiseEvent(bool started)
		{
			EngineEventHandler engineEventHandler = (started ? startedHandler : stoppedHandler);
			if (engineEventHandler != null)
			{
				EngineEventArgs engineEventArgs = new EngineEventArgs(data);
				engineEventHandler(this, engineEventArgs);
				data = engineEventArgs.Data;
			}
		}

		protected virtual void ResetStoppedSignal()
		{
			stoppedSignal.Reset();
		}

		protected virtual void QueueStop()
		{
			System.Threading.ThreadPool.QueueUserWorkItem(StopCallback);
		}

		internal void OnEngineMessage(ChannelBase channel, RecordEnvelope message)
		{
			MessageHandler handler = messageHandler;
			if (handler != null)
			{
				handler(this, channel, message);
			}
		}

		internal void SendRequest(ObjectKind kind, Action<TypedRecordHandle> buildRequest, Action<RecordEnvelope> onResult)
		{
			TypedRecordHandle arg = new TypedRecordHandle(kind);
			buildRequest(arg);
			ResponseCallback receiveResult = delegate(IResponse response)
			{
				RecordEnvelope arg2 = (RecordEnvelope)response;
				onResult?.Invoke(arg2);
			};
			SendRequest(arg, receiveResult);
		}

		/// <summary>
		/// Returns IDs of child processes. Child process ID is required when calling OSUtility.SendKeyboardMessage method.
		/// </summary>
		public int[] GetChildProcessIDs()
		{
			return QueryChildProcessIDs();
		}

		internal void TrackResource(IResettable resource)
		{
			lock (resources)
			{
				resources[resource] = string.Empty;
			}
		}

		internal void UntrackResource(IResettable resource)
		{
			lock (resources)
			{
				resources.Remove(resource);
			}
		}

		private void StopCallback(object context)
		{
			StopCore(false, true);
		}
	}
}
