using System;
using System.Collections;
namespace VELTELIX.Web
{
	/// <summary>
	/// Represents a list of PathMapping.
	/// </summary>
	public class PathMappingCollection : IList
	{
		private ArrayList items = new ArrayList();
		private FileExplorer explorer;

		/// <summary>
		/// Initialize a new instance of PathMappingCollection class.
		/// </summary>
		public PathMappingCollection()
		{
		}

		internal PathMappingCollection(FileExplorer explorer)
		{
			this.explorer = explorer;
		}

		internal string GetMappingReference(string path)
		{
			int bestLength = -1;
			int bestIndex = -1;
			int index = 0;
			while (index < this.Count)
			{
				string mappingPath = this[index].Path;
				int length = PathMapping.MatchLength(mappingPath, path);
				if (length > bestLength)
				{
					bestLength = length;
					bestIndex = index;
				}
				index++;
			}
			if (bestIndex >= 0)
			{
				path = path.Substring(bestLength);
				if (!path.StartsWith("\\"))
				{
					if (!path.StartsWith("/"))
					{
						path = "\\" + path;
					}
				}
				path = string.Format("~{0}{1}", bestIndex, path);
				return path;
			}
			return path;
		}

		internal string ResolvePath(string path)
		{
			return this.ResolvePath(path, false, false);
		}

		internal string ResolveClientPath(string path)
		{
			return this.ResolvePath(path, true, false);
		}

		internal string ResolveServerPath(string path)
		{
			return this.ResolvePath(path, true, true);
		}

		private string ResolvePath(string path, bool useUrl, bool forDisplay)
		{
			if (path.StartsWith("~"))
			{
				string digits = string.Empty;
				int position = 1;
				while (position < path.Length)
				{
					char ch = path[position];
					if (!char.IsDigit(ch))
					{
						break;
					}
					digits += ch.ToString();
					position++;
				}
				if (digits.Length > 0)
				{
					path = path.Substring(digits.Length + 1);
					PathMapping mapping = this[int.Parse(digits)];
					if (useUrl)
					{
						string result;
						result = mapping.Url;
						if (result == null && !forDisplay)
						{
							// a mapping with no URL has no client address, as a path outside the mappings has none
							return "?~" + digits + path;
						}
						if (forDisplay)
						{
							if (App.Internal.StringHelpers.IsNonEmpty(mapping.DisplayName))
							{
								result = mapping.DisplayName;
							}
							else
							{
								if (App.Internal.StringHelpers.IsNonEmpty(path))
								{
									result = mapping.Path;
								}
							}
						}
						if (!result.EndsWith("\\") && !result.EndsWith("/"))
						{
							result += "/";
						}
						while (path.StartsWith("\\") || path.StartsWith("/"))
						{
							path = path.Substring(1);
						}
						return result + path;
					}
					string mappingPath = this[int.Parse(digits)].Path;
					string combined = PathMapping.CombinePaths(mappingPath, path);
					if (App.Internal.StringHelpers.IsNonEmpty(mappingPath))
					{
						string fullBase = System.IO.Path.GetFullPath(mappingPath);
						string fullCombined = System.IO.Path.GetFullPath(combined);
						if (PathMapping.MatchLength(fullBase, fullCombined) < 0)
						{
							throw new System.ArgumentException("The path is outside of the mapped folder.", "path");
						}
					}
					return combined;
				}
				// the folder tree's paths use '\\' (its PathSeparator), which is no separator of a virtual path under Mono
				path = path.Replace('\\', '/');
				if (useUrl)
				{
					return this.explorer.ResolveUrl(path);
				}
				return this.explorer.Page.Server.MapPath(path);
			}
			if (useUrl)
			{
				if (!forDisplay)
				{
					return "?" + path;
				}
			}
			return path;
		}

		#region ICollection Members

		/// <summary>
		/// Copy this collection to an array.
		/// </summary>
		/// <param name="array">The target array.</param>
		/// <param name="index">The index of the array that copy begins.</param>
		public void CopyTo(Array array, int index)
		{
			this.items.CopyTo(array, index);
		}

		///	<summary>Gets the number of elements contained in this collection. </summary>
		///	<value>The number of elements contained in the collection. </value>
		/// <remarks>Retrieving the value of this property is an O(1) operation. </remarks>
		public int Count
		{
			get { return this.items.Count; }
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get { return this.items.IsSynchronized; }
		}

		object System.Collections.ICollection.SyncRoot
		{
			get { return this.items.SyncRoot; }
		}

		#endregion

		#region IEnumerable Members

		///	<summary>Returns an enumerator that can iterate through the collection. </summary>
		///	<returns>A System.Collections.IEnumerator for the collection.</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		#endregion

		#region IList Members

		///	<summary>Adds an object to the end of the collection. </summary>
		///	<returns>The position into which the new element was inserted.</returns>
		/// <param name="value">The object to be added to the end of the collection. The value can be null.</param>        
		int System.Collections.IList.Add(object value)
		{
			return this.Add((PathMapping)value);
		}

		///	<summary>Adds an object to the end of the collection. </summary>
		///	<returns>The position into which the new element was inserted.</returns>
		/// <param name="item">The item to be added to the end of the collection. The value can be null.</param>        
		public int Add(PathMapping item)
		{
			return this.items.Add(item);
		}

		///	<summary>Removes all elements from the collection. </summary>
		/// <remarks>        
		/// Count is set to 0, and references to other objects from elements of the collection are also released.</remarks>
		public void Clear()
		{
			this.items.Clear();
		}

		///	<summary>Determines whether an object is in the collection. </summary>
		///	<returns>true if value is found in the collection; otherwise, false.</returns>
		///	<param name="value">The object to locate in the collection. The value can be null.</param>
		bool System.Collections.IList.Contains(object value)
		{
			return this.Contains((PathMapping)value);
		}

		///	<summary>Determines whether an object is in the collection. </summary>
		///	<returns>true if value is found in the collection; otherwise, false.</returns>
		///	<param name="item">The item to locate in the collection. The value can be null.</param>
		public bool Contains(PathMapping item)
		{
			return this.items.Contains(item);
		}

		///	<summary>Searches for the specified Object and returns the zero-based index of the first occurrence within the entire collection. </summary>
		///	<returns>The zero-based index of the first occurrence of value within the entire collection, if found; otherwise, –1.</returns>
		///	<param name="value">The object to locate in the collection. The value can be null.</param>
		int System.Collections.IList.IndexOf(object value)
		{
			return this.items.IndexOf(value);
		}

		///	<summary>Inserts an element into the collection at the specified index. </summary>
		///	<param name="index">The zero-based index at which value should be inserted.</param>
		///	<param name="value">The object to insert. The value can be null.</param>
		void System.Collections.IList.Insert(int index, object value)
		{
			this.Insert(index, (PathMapping)value);
		}

		///	<summary>Inserts an element into the collection at the specified index. </summary>
		///	<param name="index">The zero-based index at which value should be inserted.</param>
		///	<param name="item">The item to insert. The value can be null.</param>
		public void Insert(int index, PathMapping item)
		{
			this.items.Insert(index, item);
		}

		bool System.Collections.IList.IsFixedSize
		{
			get { return this.items.IsFixedSize; }
		}

		bool System.Collections.IList.IsReadOnly
		{
			get { return this.items.IsReadOnly; }
		}

		///	<summary>Removes the first occurrence of a specific object from the collection. </summary>
		///
		///	<param name="value">The object to remove from the collection.</param>
		void System.Collections.IList.Remove(object value)
		{
			this.Remove((PathMapping)value);
		}

		///	<summary>Removes the first occurrence of a specific object from the collection. </summary>
		///
		///	<param name="item">The item to remove from the collection.</param>
		public void Remove(PathMapping item)
		{
			this.items.Remove(item);
		}

		///	<summary>Removes the element at the specified index of the collection. </summary>
		///	<param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			this.items.RemoveAt(index);
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				return this.items[index];
			}
			set
			{
				throw new System.NotSupportedException();
			}
		}

		///	<summary>Gets the element at the specified index. </summary>
		///	<returns>The element at the specified index.</returns>
		///	<param name="index">The zero-based index of the element to get.</param>
		public PathMapping this[int index]
		{
			get
			{
				return (PathMapping)this.items[index];
			}
		}

		#endregion

		/// <summary>
		/// Get the string representation.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			System.Collections.IEnumerator enumerator = this.items.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					PathMapping mapping = (PathMapping)enumerator.Current;
					if (builder.Length > 0)
					{
						builder.Append("|");
					}
					builder.Append(string.Format("{0}|{1}|{2}", mapping.DisplayName, mapping.Path, mapping.Url));
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return builder.ToString();
		}

		static internal PathMappingCollection Deserialize(FileExplorer explorer, string data)
		{
			PathMappingCollection collection = new PathMappingCollection(explorer);
			string[] parts = data.Split(new char[] { '|' });
			int index = 0;
			while (index < parts.Length / 3)
			{
				PathMapping mapping = new PathMapping();
				mapping.DisplayName = parts[index * 3];
				mapping.Path = parts[index * 3 + 1];
				mapping.Url = parts[index * 3 + 2];
				collection.items.Add(mapping);
				index++;
			}
			return collection;
		}
	}
}
