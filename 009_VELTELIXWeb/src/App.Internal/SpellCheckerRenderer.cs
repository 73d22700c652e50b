/*
 * Serves a SpellChecker control: the adapter renders only client script and supplies an
 * ActionCallback whose Execute handler passes the client's request string to one shared
 * SpellCheckService. The service decodes the request into option flags, a suggestion limit, the
 * text and a language, finds or loads that language's dictionary, and returns the errors it finds
 * serialized by ClientScripts.SerializeObject. Dictionary lookup and loading run under a lock on
 * the SpellDictionary type. Words can be added to a language dictionary or, when no language is
 * given, to the shared word list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

using VELTELIX.Web;

namespace App.Internal
{
	// Supports SpellChecker control.
	internal class SpellCheckerRenderer : WebControlAdapter, ITemplateRenderer, IStyledRenderer
	{
		/// <summary>
		/// One instance serves every renderer and the static AddWordsToDictionary.
		/// </summary>
		private static SpellCheckService s_Loader = new SpellCheckService();

		private VELTELIX.Web.SpellChecker SpellChecker
		{
			get { return (VELTELIX.Web.SpellChecker)this.HostControl; }
		}

		protected override void ConfigureScripts()
		{
			base.ConfigureScripts();

			// Script features are registered only when the control is not attached to the
			// designer's property filter host.
			if (!DesignerServices.PropertyFilterHost.IsAttached(this.HostControl))
			{
				AddScriptFeature("32F403C0-44D7-4D40-AC53-1A5C3B1DCAA6");
				AddScriptFeature("07112A06-6CEB-4A35-B9DE-2B5621D4AC71");
				AddScriptFeature("BE4FC493-3396-4151-BB41-B6BB20E37BCF");
				AddScriptFeature("01CB1D59-08A2-48BA-8662-5BE9B0052CA8");
				AddScriptFeature("FA8E7C3B-1F3D-4C12-81DD-7E8FDA6B840E");
				AddScriptFeature("F6CD03FB-1FCF-4498-8B45-8D9691B13212");
				AddScriptFeature("46E80DAE-E41E-4ABE-B4C8-10D3936A5D97");
				AddScriptFeature("EEDAF886-DA85-4135-9A5F-A76A3C02E6EA");
				AddScriptFeature("2F3A4F4D-8C6F-4FB3-8162-48CF202E59D1");
				AddScriptFeature("04B6D6AB-4703-4C64-A762-1A9D09B7077E");
			}
		}

		// Output SpellChecker control.
		public void Render(System.Web.UI.HtmlTextWriter output)
		{
			bool hasClientEvents = NeedClientSide(output);
			string disposeCode = GetScriptBuffer();
			ClientScripts.RenderControl(this, hasClientEvents, true, output, null, null, "SpellChecker", disposeCode);
		}

		public System.Web.UI.Control GetTemplateControl()
		{
			// The callback is added to the host's child controls so it is part of the control
			// tree; each call to this method adds another one.
			VELTELIX.Web.Callback callback = new ActionCallback();
			this.HostControl.Controls.Add(callback);
			callback.EnableCache = false;
			callback.Execute += CallbackExecute;
			return callback;
		}

		private void CallbackExecute(object sender, CallbackEventArgs e)
		{
			e.Data = s_Loader.CheckSpelling(this.SpellChecker, e.Parameter);
		}

		// Add words to a dictionary
		public static void AddWordsToDictionary(string lang, string words, bool isClientWrite)
		{
			// Null or empty word lists are ignored; a null language sends the words to the shared
			// list, while any other language goes through GetDictionary, which may load it from
			// disk.
			if (words == null || words == string.Empty)
				return;

			if (lang == null)
			{
				SpellDictionary.AddSharedWords(words, isClientWrite);
				return;
			}

			SpellDictionary loader = s_Loader.GetDictionary(lang);
			loader.AddWords(words, isClientWrite);
		}
	}

	internal class SpellCheckService
	{
		public string CheckSpelling(ISelectable spellChecker, string parameter)
		{
			// The request has four 's'-separated fields, each escaped for 's' by CharEscaper:
			// option letters, suggestion count, serialized text state and language. Fewer than
			// four fields make the indexing below throw.
			string[] parts = parameter.Split('s');

			CharEscaper decoder = new CharEscaper(new char[] { 's' });

			string settings = decoder.Decode(parts[0]);
			// Each option is on when its letter appears in the decoded first field, e.g. "sw"
			// turns on doubled-word checking and multiple words.
			bool checkDoubledWords = settings.IndexOf("s") >= 0;
			bool showAlreadyCorrected = settings.IndexOf("c") >= 0;
			bool showCaptializationErrors = settings.IndexOf("a") >= 0;
			bool showMultipleWords = settings.IndexOf("w") >= 0;
			bool showUpperCaseWords = settings.IndexOf("d") >= 0;

			string temp = decoder.Decode(parts[1]);
			int suggestionsCount = int.Parse(temp, CultureInfo.InvariantCulture);
			temp = decoder.Decode(parts[2]);
			StateEntry text = ObjectStateUtil.ParseState(temp);

			string lang = decoder.Decode(parts[3]);
			// An empty language falls back to the current UI culture name of the request thread.
			if (StringHelpers.IsNonEmpty(lang) == false)
				lang = Thread.CurrentThread.CurrentUICulture.Name;
			SpellDictionary loader = GetDictionary(lang);

			temp = (text != null) ? text.Value : string.Empty;

			int[] ignoreWords = null;
			// A single child named "b" holds comma-separated word numbers to skip, e.g. "2,5"
			// gives {2, 5}.
			if (text.Children.Length == 1 && text.Children[0].Name == "b")
			{
				string[] wordNumbers = text.Children[0].Value.Split(',');
				ignoreWords = new int[wordNumbers.Length];
				for (int i = 0; i < wordNumbers.Length; i++)
					ignoreWords[i] = int.Parse(wordNumbers[i]);
			}

			// Dont_Process_Any_Word mode:
			if (showUpperCaseWords)
			{
				// With the "d" flag the text goes to the control's Select and the literal "null"
				// is returned without any checking.
				spellChecker.Select(temp);
				return "null";
			}

			object result = ProcessText(temp, ignoreWords, loader, checkDoubledWords, showAlreadyCorrected,
				showCaptializationErrors, showMultipleWords, suggestionsCount);

			return ClientScripts.SerializeObject(result);
		}

		public SpellDictionary GetDictionary(string lang)
		{
			SpellDictionary loader = null;

			Type t = typeof(SpellDictionary);

			// Locking on the type object means only one thread at a time runs the find-then-load
			// sequence.
			Monitor.Enter(t);
			try
			{
				loader = SpellDictionary.Find(lang);

				if (loader == null)
				{
					// Locate the dictionary physic directory according to lang
					string dictPath = WebControlsModule.ReadAppSetting("eo_DictLocation");
					// The eo_DictLocation setting overrides the default "~/eo_dict", and an empty
					// value counts as unset; a relative path is mapped through the current
					// HttpContext, which must exist at this point.
					if (dictPath == string.Empty)
						dictPath = null;
					if (dictPath == null)
						dictPath = @"~/eo_dict";
					if (!PathHelper.IsRooted(dictPath))
						dictPath = System.Web.HttpContext.Current.Server.MapPath(dictPath);

					// get the directory
					string sub = lang.Replace('-', '_');
					sub = Path.Combine(dictPath, sub);
					// A candidate that resolves outside dictPath is treated like a missing
					// directory, so a language such as "..\x" cannot select a folder elsewhere.
					if (!IsWithinDirectory(dictPath, sub) || Directory.Exists(sub) == false)
					{
						sub = lang;
						sub = Path.Combine(dictPath, sub);
					}
					if (!IsWithinDirectory(dictPath, sub) || Directory.Exists(sub) == false)
					{
						// Reached when neither candidate qualifies; the message names the last
						// path tried.
						throw new Exception(string.Format(
							"Dictionary file directory '{0}' does not exist. Please check whether dictionary files have been correctly set up or the SpellChecker's Language property has been properly set.", sub));
					}

					loader = SpellDictionary.Load(lang, sub);
				}
			}
			finally
			{
				Monitor.Exit(t);
			}

			return loader;
		}

		private static bool IsWithinDirectory(string baseDir, string path)
		{
			// Both paths are made absolute, stripped of trailing separators and compared
			// case-insensitively: equal paths pass, and otherwise full must start with root plus a
			// separator, so C:\dict_x is not taken as inside C:\dict.
			string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			if (string.Equals(full, root, StringComparison.OrdinalIgnoreCase))
				return true;
			return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		private object ProcessText(string text, int[] ignoreWordsNumbers, SpellDictionary loader,
			bool checkDoubledWords, bool showAlreadyCorrected, bool showCaptializationErrors,
			bool showMultipleWords, int suggestionsCount)
		{
			List<object> errors = new List<object>();
			// Empty text yields an empty array, which is still serialized and returned.
			if (StringHelpers.IsNonEmpty(text))
			{
				SuggestionSearch checker = new SuggestionSearch(loader, text, ignoreWordsNumbers,
					checkDoubledWords, showAlreadyCorrected, showCaptializationErrors, showMultipleWords);
				ProviderEntry[] realErrors = checker.GetResults();

				for (int i = 0; i < realErrors.Length; i++)
				{
					ProviderEntry err = realErrors[i];

					// Each error becomes [Name, adjusted index, Version, the first
					// suggestionsCount Tags].
					object[] errorInfo = new object[4];
					errorInfo[0] = err.Name;

					// need a mapping from actually index to raw index.
					int rawTextIndex = err.Id;
					if (rawTextIndex > text.Length)
						rawTextIndex = text.Length;

					// ignore '|' and '\' sign
					string rawText = text.Substring(0, err.Id);
					// Drops '|' markers and collapses the two-character escapes \1 and \2 to one
					// character, then moves the index back by the length removed; e.g. the prefix
					// "a|b\1c" (6 chars) becomes "ab\c" (4), so index 6 maps to 4.
					string tempText = rawText.Replace("|", string.Empty);
					tempText = tempText.Replace("\\1", "\\");
					tempText = tempText.Replace("\\2", "|");
					rawTextIndex -= rawText.Length - tempText.Length;
					errorInfo[1] = rawTextIndex;

					errorInfo[2] = err.Version;

					// Keeps at most suggestionsCount of the Tags, in their given order.
					int sugCount = Math.Min(suggestionsCount, err.Tags.Length);
					string[] realSuggestions = new string[sugCount];
					for (int j = 0; j < sugCount; j++)
						realSuggestions[j] = err.Tags[j];
					errorInfo[3] = realSuggestions;

					errors.Add(errorInfo);
				}
			}

			return errors.ToArray();
		}
	}
}
