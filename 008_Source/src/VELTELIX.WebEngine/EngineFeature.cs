using System;
using VELTELIX.WebEngine;
using VELTELIX.Base;
using Host.Internal;

namespace VELTELIX.WebEngine
{
	/// <summary>
	/// The current feature state of VELTELIX.WebEngine.Engine.
	/// </summary>
	public enum EngineFeatureState
	{
		/// <summary>
		/// The feature is in default state.
		/// </summary>
		Default = 0,

		/// <summary>
		/// The feature is force-enabled.
		/// </summary>
		Enabled = 1,

		/// <summary>
		/// The feature is force-disabled.
		/// </summary>
		Disabled = 2
	}

	/// <summary>
	/// The state of VELTELIX.WebEngine.Engine object.
	/// </summary>
	public enum EngineState
	{
        /// <summary>
        /// The engine is created.
        /// </summary>
        Created = 0,

		/// <summary>
		/// The engine is starting.
		/// </summary>
		Starting = 1,

		/// <summary>
		/// The engine is running.
		/// </summary>
		Running = 2,

		/// <summary>
		/// The engine is stopping.
		/// </summary>
		Stopping = 3,

		/// <summary>
		/// The engine has been stopped.
		/// </summary>
		Stopped  = 4
	}

	/// <summary>
	/// VELTELIX.WebEngine.Engine features, some disabled by default.
	/// </summary>
	public enum EngineFeature
	{
		/// <summary>
		/// GPU rasterization and compositing.
		/// </summary>
		GPU = 1,

		/// <summary>
		/// Built-in native plug-ins (PDF renderer, Flash player).
		/// </summary>
		BuiltInPlugIns = 2,

		/// <summary>
		/// Native spellchecker (the OS must support it).
		/// </summary>
		SpellChecker = 3,

		/// <summary>
		/// The check of user gestures (to prevent web pages from random
		/// opening popups or other things). When this is enabled, popups
		/// can only be opened by user actions.
		/// </summary>
		UserGestureCheck = 4,

		/// <summary>
		/// Proprietary media formats (MP3, MP4, etc.) are recognized.
		/// This is disabled by default for legal reasons.
		/// </summary>
		ProprietaryMediaFormats = 5,

		/// <summary>
		/// Show a download bubble for the first download when VELTELIX.WebEngine
		///  is running under non-GUI process (e.g. Windows service).
		/// </summary>
		DownloadBubble = 6,

		/// <summary>
		/// Show a status bubble when VELTELIX.WebEngine runs under non-GUI process.
		/// </summary>
		StatusBubble = 7,

		/// <summary>
		/// Password manager, be default, the built-in password manager is
		/// displayed.
		/// </summary>
		PasswordManager = 8,

		/// <summary>
		/// AutoComplete feature. This is enabled by default in most
		/// platform but if the user had turned it off, this feature has
		/// no effect.
		/// </summary>
		AutoComplete = 9,

		/// <summary>
		/// Dark mode is a system-level property that only works on OSX
		/// and Windows UWP. By default, the dark mode is disabled by the
		/// system.
		/// </summary>
		DarkMode = 10,

		/// <summary>
		/// Allow multiple downloads.
		/// </summary>
		MultipleDownloads = 11,

		/// <summary>
		/// Show a 'Save your credit card' bubble when user submit credit cards.
		/// </summary>
		SaveCardBubble = 12,

		/// <summary>
		/// Allow remote debugging under any IP address. Normally the remote
		/// debugging is only opened to local address so it is a secure way
		/// to inspect VELTELIX.WebEngine-based applications. This feature allows
		/// you to open the remote debugging port to any IP address.
		/// </summary>
		RemoteDebugAnyAddress = 13,

		/// <summary>
		/// Disable web security, turn this on only when you need to access remote
		/// domain from JavaScript.
		/// </summary>
		WebSecurity = 14
	}

	/// <summary>
	/// Specifies how to clean up the old cache directories. When the VELTELIX.WebEngine
	/// is updated and the HTML rendering engine version changed, the VELTELIX.WebEngine
	/// will create a new directory named by rendering engine version. The old
	/// versions of cache directories can be quite big and not necessary any more.
	/// According to your VELTELIX.WebEngine version update frequency, please set a
	/// proper policy.
	/// </summary>
	public enum CacheFolderCleanUpPolicy {
		/// <summary>
		/// Only purge the cache files which belongs to old versions.
		/// </summary>
		OlderVersionOnly = 0,

		/// <summary>
		/// Purge the cache files which belongs to old versions or the
		/// current version. The next time VELTELIX.WebEngine starts, the cache
		/// for the current version will be gone.
		/// </summary>
		OlderAndCurrentVersion = 1,

		/// <summary>
		/// Purge all the cache files which belongs to any versions.
		/// </summary>
		AllVersions = 2
	}

	/// <summary>
	/// Effective API levels in VELTELIX.WebEngine.
	/// </summary>
	public enum EOAPILevel
	{
		/// <summary>
		/// The full Browser features (default).
		/// </summary>
		Full = 0,

		/// <summary>
		/// Only enable the WebView API. This mode will disabled any features
		/// related to the Browser type, such as Profile, Cookie, Extension,
		/// HistoryItem, etc.
		/// </summary>
		Limited = 1,

		/// <summary>
		/// This is the minimal API level (mainly for embedded device), it
		/// means VELTELIX.WebEngine will only expose basic APIs to the user.
		/// </summary>
		Minimum = 2
	}

	/// <summary>
	/// Specifies WebKit cursor type.
	/// </summary>
	public enum CursorType
	{
		/// <summary>
		/// The cursor is decided automatically (by the engine core)
		/// </summary>
		Auto = 0,

		/// <summary>
		/// The default arrow cursor.
		/// </summary>
		Default = 1,

		/// <summary>
		/// No cursor.
		/// </summary>
		None = 2,

		/// <summary>
		/// Hand help cursor.
		/// </summary>
		Help = 3,

		/// <summary>
		/// The pointer hand cursor.
		/// </summary>
		Pointer = 4,

		/// <summary>
		/// The 'Progress' busy cursor.
		/// </summary>
		Progress = 5,

		Wait = 6,

		CrossHair = 7,

		Text = 8,

		VerticalText = 9,

		Alias = 10,

		Copy = 11,

		Move = 12,

		NotAllowed = 13,

		ColResize = 14,

		RowResize = 15,

		EWResize = 16,

		NSResize = 17,

		NESWResize = 18,

		NWSEResize = 19,

		ZoomIn = 20,

		ZoomOut = 21,

		Grab = 22,

		Custom = 23,
	}

	/// <summary>
	/// This delegate is used in all VELTELIX.WebEngine.Engine related events.
	/// </summary>
	public delegate void EngineEventHandler( object sender, EngineEventArgs e );
}
