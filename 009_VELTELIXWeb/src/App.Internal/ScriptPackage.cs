/*
 * Loads a script resource from the embedded stream "JSFiles\{name}.js.jm". It reads, in this fixed
 * order, a debug flag, a version string, the data the base Load reads, an optional name map merged
 * into ScriptLibrary.m_overriddenNames, and finally the script source bytes, which become
 * sourceStream.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Resources;
using System.Xml.Serialization;
using System.Drawing.Text;
using System.IO;
using System.Collections;

namespace App.Internal
{
	internal class ScriptPackage : ScriptResourceBase
	{
		/// <summary>
		/// Format is an Int32 count followed by that many strings. A count of 0 gives an empty
		/// array.
		/// </summary>
		private string[] ReadStrings(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			string[] values = new string[count];
			for (int index = 0;index<count;index++)
				values[index] = reader.ReadString();
			return values;
		}

		/// <summary>
		/// Keys and values are paired by index, so the values list must have at least as many
		/// entries as the keys list.
		/// </summary>
		private Hashtable ReadMap(BinaryReader reader)
		{
			string[] keys = ReadStrings(reader);
			string[] values = ReadStrings(reader);
			Hashtable map = new Hashtable();
			for (int index = 0;index<keys.Length;index++)
				map[keys[index]] = values[index];
			return map;
		}

		bool isDebug;
		string version;

		public ScriptPackage(string name)
		{
			resourceName = name;
			name = String.Format("JSFiles\\{0}.js.jm",name);
			
			Stream stream = DesignerServices.OpenResourceStream(name);
			using (stream)
			{
				// process the jm file
				BinaryReader reader = new BinaryReader(stream);
				isDebug = reader.ReadBoolean();
			
				version = reader.ReadString();

				Load(reader);

				bool hasNameMap = reader.ReadBoolean();
				if (hasNameMap)
				{
					string mapText = reader.ReadString();

					NameMapPair nameMap = new NameMapPair();
					StringReader mapReader = new StringReader(mapText);
					nameMap.Load(mapReader);

					// Both the Prefixed and the Plain halves of the map are copied into the same
					// shared ScriptLibrary.m_overriddenNames table.
					nameMap.Prefixed.CopyTo(ScriptLibrary.m_overriddenNames);
					nameMap.Plain.CopyTo(ScriptLibrary.m_overriddenNames);
				}

				// read the source code bytes
				byte[] lengthBytes = new byte[4];
				// The 4-byte length is read straight from the stream after the BinaryReader fields
				// and decoded with BitConverter.
				stream.Read(lengthBytes, 0, 4);
				int length = BitConverter.ToInt32(lengthBytes,0);

				resourceBytes = new byte[length];
				stream.Read(resourceBytes,0,length);
				sourceStream = new MemoryStream(resourceBytes);
			}
		}

		public string Version
		{
			get
			{
				return version;
			}
		}

		public bool IsDebug
		{
			get
			{
				return isDebug;
			}
		}
	}
}
