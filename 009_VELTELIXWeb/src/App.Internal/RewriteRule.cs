/*
 * Wraps DesignerServices.Spelling and defines its result record. Also holds suffix and prefix
 * rewrite rules compiled from small character-class masks, a second mask compiler that records
 * anchor and count markers, and a word list kept per instance and per web session. A RewriteRule
 * turns its mask into a 256-entry table of position bits. RewriteRuleSet tries its rules in
 * insertion order and applies the first whose mask fits the end or start of the text. The Unapply
 * methods run a rule backwards and keep the result only if the restored text still fits the mask.
 */
namespace App.Internal
{
	using System;
	
	/// <summary>
	/// Every member forwards to DesignerServices.Spelling; the constructor stores the handle
	/// OpenDictionary returns for the key.
	/// </summary>
	public class CacheLookup
	{
		private object handle;

		public CacheLookup(string key)
		{
            handle = DesignerServices.Spelling.OpenDictionary(key);
		}
		
		public static void SetEntry(string content, string path)
		{
			DesignerServices.Spelling.LoadDictionary(content, path);
		}

		public ProviderEntry[] FindEntries(string input)
		{
			return DesignerServices.Spelling.FindMisspelledWords(input);
		}

		public string[] GetValues(string input, int group)
		{
			return DesignerServices.Spelling.GetSuggestions(input, group);
		}
	}

	/// <summary>
	/// Read-only record returned by FindEntries. Tags returns the stored array itself, so a change
	/// made through it is seen by every holder.
	/// </summary>
	public class ProviderEntry
	{
		private int id;
		private int version;
		private string name;
		private string[] tags;

		public ProviderEntry(int id, int version, string name, string[] tags)
		{
			this.id = id;
			this.version = version;
			this.name = name;
			this.tags = tags;
		}

		public int Id
		{
			get
			{
				return id;
			}
		}

		public int Version
		{
			get
			{
				return version;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string[] Tags
		{
			get
			{
				return tags;
			}
		}
	}

	internal class RewriteRuleSet
	{
		private bool ignoreCase;
		private string name = string.Empty;
		private RewriteRule[] rules = null;
		private System.Collections.ArrayList ruleList = new System.Collections.ArrayList();
		
		public RewriteRuleSet(string name, bool ignoreCase)
		{
			this.name = name;
			this.ignoreCase = ignoreCase;
		}
		public bool IgnoreCase
		{
			get
			{
				return ignoreCase;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
		}

		public void AddRule(RewriteRule rule)
		{
			ruleList.Add(rule);
			// Dropping the cached array makes the next Rules read rebuild it, including the new
			// rule.
			rules= null;
		}

		public RewriteRule[] Rules
		{
			get
			{
				if(rules == null)
				{
					rules = (RewriteRule[])ruleList.ToArray(typeof(RewriteRule));
				}
				return rules;
			}
		}

		/// <summary>
		/// Position j of the mask is checked against the j-th of the last MaskLength characters. On
		/// a full match, the last Pattern.Length characters are replaced, not the last MaskLength.
		/// With pattern "y", replacement "ies" and mask "[^aeiou]y", "city" ends in "ty", both
		/// positions fit, and the result is "cities"; "day" fails at "a" and comes back unchanged.
		/// </summary>
		public string RewriteSuffix(string content)
		{
			RewriteRule[] items = Rules;
			for(int i=0; i<items.Length; i++)
			{
				RewriteRule item = items[i];
				if(content.Length >= item.MaskLength)
				{
					int match_count = 0;
					for(int j=0; j<item.MaskLength; j++)
					{
						int c = content[content.Length - (item.MaskLength-j)];
						// Characters with codes of 256 or more have no table entry and never
						// match.
						if(c < item.CharMasks.Length && (item.CharMasks[c] & (1<<j)) == (1<<j)) match_count++;
						else break;
					}
					if(match_count == item.MaskLength)
					{
						int start = content.Length - item.Pattern.Length;
						string sub_result = content.Substring(0, start);
						sub_result = sub_result + item.Replacement;
						return sub_result;
					}
				}
			}
			return content;
		}

		/// <summary>
		/// Runs the same test on the first MaskLength characters; on a match, the first
		/// Pattern.Length characters give way to Replacement.
		/// </summary>
		public string RewritePrefix(string content)
		{
			RewriteRule[] items = Rules;
			for(int i=0; i<items.Length; i++)
			{
				RewriteRule item = items[i];
				if(content.Length >= item.MaskLength)
				{
					int match_count = 0;
					for(int j=0; j<item.MaskLength; j++)
					{
						int c = content[j];
						if(c < item.CharMasks.Length && (item.CharMasks[c] & (1<<j)) == (1<<j)) match_count++;
						else break;
					}
					if(match_count == item.MaskLength)
					{
						string result = content.Substring(item.Pattern.Length);
						result = item.Replacement + result;
						return result;
					}
				}
			}
			return content;
		}
	}

	/// <summary>
	/// Bit p of CharMasks[c] is set when character code c may stand at mask position p; an int
	/// holds position bits 0 to 31.
	/// </summary>
	internal class RewriteRule
	{
		private int maskLength;
		private string replacement = "";
		private int[] charMasks = new int[256];
		private string pattern = "";

		public RewriteRule(string pattern, string replacement, string mask)
		{
			this.pattern = pattern;
			this.replacement = replacement;
			CompilePattern(mask);
		}

		public string Replacement
		{
			get
			{
				return replacement;
			}
		}

		public int[] CharMasks
		{
			get
			{
				return charMasks;
			}
		}

		public string Pattern
		{
			get
			{
				return pattern;
			}
		}

		public int MaskLength
		{
			get
			{
				return maskLength;
			}
		}

		/// <summary>
		/// Mask syntax: a literal character, '.' for any character, [abc] for a set, and [^abc] for
		/// everything except the set. Inside brackets, '.' is literal. "[^aeiou]y" sets bit 0 for
		/// every code except the vowels and bit 1 only for 'y', giving MaskLength 2.
		/// </summary>
		public void CompilePattern(string mask)
		{
			for(int i=0; i<charMasks.Length; i++)
			{
				charMasks[i] = 0;
			}

			// A lone "." gives MaskLength 0, so the match loops never run and the rule fits any
			// text. RewriteSuffix then simply replaces the last Pattern.Length characters.
			if(mask == ".")
			{
				maskLength = 0;
				return;
			}

			bool negate = false;
			bool inSet = false;
			bool endOfItem = false;
			int position = 0;
			// A set may list at most 200 characters; a longer set throws IndexOutOfRangeException,
			// as does any mask character with a code of 256 or more.
			char[] setChars = new char[200];
			int setCount = 0;
			for(int i=0; i<mask.Length; i++)
			{
				char c = mask[i];
				if(c == '[')
					inSet = true;
				else if(c == '^' && inSet)
					negate = true;
				else if(c == ']')
					endOfItem = true;
				else if(inSet)
				{
					setChars[setCount] = c;
					setCount++;
				}
				else endOfItem = true;

				if(endOfItem)
				{
					if(inSet)
					{
						if(negate)
						{
							// Negation first opens the position to all 256 codes, then clears the
							// listed ones.
							for(int j=0; j<charMasks.Length; j++)
							{
								charMasks[j] |= (1<<position);
							}
							for(int j=0; j<setCount; j++)
							{
								int d = setChars[j];
								charMasks[d] &= ~(1<<position);
							}
						}
						else
						{
							for(int j=0; j<setCount; j++)
							{
								int d = setChars[j];
								charMasks[d] |= (1<<position);
							}
						}
						inSet = false;
						negate = false;
						setCount = 0;
					}
					else if(c == '.')
					{
						for(int j=0; j<charMasks.Length; j++)
						{
							charMasks[j] |= (1<<position);
						}
					}
					else
					{
						int d = c;
						charMasks[d] |= (1<<position);
					}

					endOfItem = false;
					position++;
				}
			}
			maskLength = position;
		}

		/// <summary>
		/// Reverses RewriteSuffix. When content ends with Replacement, that tail is swapped back
		/// for Pattern, and the result is kept only if its last MaskLength characters fit the mask.
		/// With the rule above, "cities" becomes "cit"+"y" = "city", whose "ty" fits, so "city" is
		/// returned.
		/// </summary>
		public string UnapplySuffix(string content)
		{
			int start = content.Length - Replacement.Length;
			// start > 0 requires content to be longer than Replacement, so text equal to it comes
			// back unchanged.
			if(start > 0 && start + Pattern.Length >= MaskLength)
			{
				if(content.EndsWith(Replacement))
				{
					string sub_result = content.Substring(0, start);
					sub_result += Pattern;
					int match_count = 0;
					for(int j=0; j<MaskLength; j++)
					{
						int c = sub_result[sub_result.Length - (MaskLength-j)];
						if(c >= 0 && c < CharMasks.Length && (CharMasks[c] & (1<<j)) == (1<<j)) match_count++;
					}
					if(match_count == MaskLength) return sub_result;
				}
			}
			return content;
		}

		/// <summary>
		/// Mirrors UnapplySuffix at the front of the text; start is still measured from the end, so
		/// the length test is the same.
		/// </summary>
		public string UnapplyPrefix(string content)
		{
			int start = content.Length - Replacement.Length;
			if(start > 0 && start + Pattern.Length >= MaskLength)
			{
				if(content.StartsWith(Replacement))
				{
					string result = content.Substring(Replacement.Length);
					result = Pattern + result;
					int match_count = 0;
					for(int j=0; j<MaskLength; j++)
					{
						int c = result[j];
						if(c >= 0 && c < CharMasks.Length && (CharMasks[c] & (1<<j)) == (1<<j)) match_count++;
					}
					if(match_count == MaskLength) return result;
				}
			}
			return content;
		}
	}

	/// <summary>
	/// A literal or a parenthesized group takes one position. The markers ^, $, -, &lt; and the
	/// digits only set flags or counters and take no position. "^(ab)c$" gives bit 0 for 'a' and
	/// 'b' and bit 1 for 'c', with MaskLength 2 and both anchors set.
	/// </summary>
	internal class CompiledPattern
	{
		private bool hasStartAnchor;
		private int maskLength;
		private int dashCount;
		private bool hasEndAnchor;
		private int repeatCount;
		private bool hasLessThan;
		private string replacement;
		private int[] charMasks = new int[256];

		public CompiledPattern(string pattern, string replacementText)
		{
			for(int i=0; i<charMasks.Length; i++)
			{
				charMasks[i] = 0;
			}

			bool inGroup = false;
			bool endOfItem = false;
			char[] chars = new char[200];
			int count = 0;
			for(int i=0; i<pattern.Length; i++)
			{
				char c = pattern[i];
				switch(c)
				{
					case '(' :
						inGroup = true;
						break;

					case ')' :
						endOfItem = true;
						break;

					case '^' :
						hasStartAnchor = true;
						break;

					case '$' :
						hasEndAnchor = true;
						break;

					case '-' :
						dashCount ++;
						break;

					case '<' :
						hasLessThan = true;
						break;

					case '0' : case '1' : case '2' : case '3' : case '4' :
					case '5' : case '6' : case '7' : case '8' : case '9' :
						// Only one digit is kept: each digit overwrites RepeatCount, so "12"
						// leaves 2.
						repeatCount = int.Parse(c.ToString());
						break;

					default: //regular character
						if(inGroup)
						{
							chars[count] = c;
							count++;
						}
						else endOfItem = true;
						break;
				}

				if(endOfItem) //save mask
				{
					if(inGroup)
					{
						for(int j=0; j<count; j++)
						{
							int d = chars[j];
							charMasks[d] |= (1<<maskLength);
						}
						inGroup = false;
						count = 0;
					}
					else
					{
						// Unlike in RewriteRule, '.' here is a literal, and groups have no
						// negation.
						int d = c;
						charMasks[d] |= (1<<maskLength);
					}

					endOfItem = false;
					maskLength++;
				}
			}

			replacement = replacementText;
		}

		public bool HasStartAnchor
		{
			get
			{
				return hasStartAnchor;
			}
		}

		public int[] CharMasks
		{
			get
			{
				return charMasks;
			}
		}

		public int MaskLength
		{
			get
			{
				return maskLength;
			}
		}

		public int DashCount
		{
			get
			{
				return dashCount;
			}
		}

		public bool HasEndAnchor
		{
			get
			{
				return hasEndAnchor;
			}
		}

		public int RepeatCount
		{
			get
			{
				return repeatCount;
			}
		}

		public bool HasLessThan
		{
			get
			{
				return hasLessThan;
			}
		}

		public string Replacement
		{
			get
			{
				return replacement;
			}
		}
	}

	/// <summary>
	/// Words are lower-cased on the way in and on lookup, so matches ignore case. Permanent words
	/// go to a table owned by this instance and guarded by a Monitor lock; all other words go to a
	/// table stored in the current web session.
	/// </summary>
	internal class UserDictionary
	{
		public void Register(string message, bool permanent)
		{
			{
				if(message == null) return;
				message = message.ToLower();
				if(permanent)
				{
					System.Collections.Hashtable sharedLock = sess_dict;
					System.Threading.Monitor.Enter(sharedLock);
					try { sess_dict[message] = ""; }
					finally { System.Threading.Monitor.Exit(sharedLock); }
				}
				else
				{
					System.Collections.Hashtable userDict = GetUserDict();
					userDict[message] = "";
				}
			}
		}
		public bool IsRegistered(string word)
		{
			{
				// A null word reports true without touching either table.
				if(word == null) return true;
				word = word.ToLower();
				{
					System.Collections.Hashtable sharedLock = sess_dict;
					System.Threading.Monitor.Enter(sharedLock);
					try
					{
						if(sess_dict.Contains(word))
							return true;
					}
					finally { System.Threading.Monitor.Exit(sharedLock); }
				}
				// The session table is checked only after the instance table misses, and it is
				// read without a lock.
				System.Collections.Hashtable dict = GetUserDict();
				if(dict.Contains(word))
					return true;
				return false;
			}
		}
		private System.Collections.Hashtable sess_dict = new System.Collections.Hashtable();
		
		/// <summary>
		/// Creates the session table on first use and stores it back, so later requests in the same
		/// session see the same words; this needs HttpContext.Current with session state.
		/// </summary>
		private System.Collections.Hashtable GetUserDict()
		{
			System.Collections.Hashtable p = (System.Collections.Hashtable)System.Web.HttpContext.Current.Session["eo_user_dict"];
			if(p == null)
			{
				p = new System.Collections.Hashtable();
				System.Web.HttpContext.Current.Session["eo_user_dict"] = p;
			}
			return p;
		}
	}
}
