/*
 * Holds one mapping of a display name, a physical path and a URL, plus two static path helpers.
 * MatchLength tells how many characters of a full path a base folder covers up to a folder
 * boundary, or -1. CombinePaths joins two path pieces with one separator.
 */
using System;
namespace VELTELIX.Web
{
	/// <summary>
	/// Represents a path mapping.
	/// </summary>
	public class PathMapping
	{
		private string displayName;
		private string path;
		private string url;

		/// <summary>
		/// Initialize a new insance of the PathMapping class.
		/// </summary>
		public PathMapping()
		{
		}

		/// <summary>
		/// Gets/Sets the display name for this path.
		/// </summary>
		[System.ComponentModel.Description("The display name for this path.")]
		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
			set
			{
				this.displayName = value;
			}
		}

		/// <summary>
		/// Gets/Sets the physical path for this mapping.
		/// </summary>
		[System.ComponentModel.Description("The physical path for this mapping.")]
		public string Path
		{
			get
			{
				return this.path;
			}
			set
			{
				this.path = value;
			}
		}

		/// <summary>
		/// Gets/Sets the URL for this mapping.
		/// </summary>
		[System.ComponentModel.Description("The URL for this mapping.")]
		public string Url
		{
			get
			{
				return this.url;
			}
			set
			{
				this.url = value;
			}
		}

		/// <summary>
		/// Compares lower-cased paths with '/' turned into '\\'. For example, base "C:\Docs" and
		/// "c:/docs/a.txt" give 7, while base "C:\Doc" gives -1 because 's' follows.
		/// </summary>
		internal static int MatchLength(string basePath, string fullPath)
		{
			if (!App.Internal.StringHelpers.IsNonEmpty(basePath) || !App.Internal.StringHelpers.IsNonEmpty(fullPath))
			{
				return -1;
			}
			basePath = basePath.ToLower().Replace('/', '\\');
			fullPath = fullPath.ToLower().Replace('/', '\\');
			if (fullPath.StartsWith(basePath))
			{
				int length = basePath.Length;
				// Tested first so that reading fullPath[length] below stays in range.
				if (fullPath.Length == length)
				{
					return length;
				}
				if (basePath[length - 1] == '\\')
				{
					return length;
				}
				if (fullPath[length] == '\\')
				{
					return length;
				}
			}
			return -1;
		}

		/// <summary>
		/// Trims trailing separators from first and leading ones from second, then joins them with
		/// the platform separator. For example, "a\\" and "/b" give "a\b" on Windows. Only
		/// backslashes in second are converted.
		/// </summary>
		internal static string CombinePaths(string first, string second)
		{
			if (!App.Internal.StringHelpers.IsNonEmpty(first))
			{
				return second;
			}
			if (!App.Internal.StringHelpers.IsNonEmpty(second))
			{
				return first;
			}
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int end = first.Length - 1;
			while (end >= 0)
			{
				char endChar = first[end];
				if (endChar != '\\' && endChar != '/')
				{
					break;
				}
				end--;
			}
			builder.Append(first.Substring(0, end + 1));
			builder.Append(System.IO.Path.DirectorySeparatorChar);
			int start = 0;
			while (start < second.Length)
			{
				char startChar = second[start];
				if (startChar != '\\' && startChar != '/')
				{
					break;
				}
				start++;
			}
			builder.Append(second.Substring(start).Replace('\\', System.IO.Path.DirectorySeparatorChar));
			return builder.ToString();
		}
	}
}
