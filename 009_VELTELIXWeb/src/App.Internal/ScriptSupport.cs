using System;
using System.Collections;
using System.IO;
using System.Text;

namespace App.Internal
{
    /// <summary>A list of symbol names read from a script module.</summary>
    internal class StringTable
    {
        private readonly string[] names;

        public StringTable(string[] names)
        {
            this.names = names;
        }

        public int Count
        {
            get { return names.Length; }
        }

        public string this[int index]
        {
            get { return names[index]; }
        }

        internal static StringTable Read(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
                names[i] = reader.ReadString();
            return new StringTable(names);
        }
    }

    /// <summary>
    /// The symbols of one kind (local functions or globals) of a script module: Primary lists every name the
    /// module's code refers to, Secondary the names the module itself declares.
    /// </summary>
    internal class StringTablePair
    {
        private readonly StringTable primary;
        private readonly StringTable secondary;

        public StringTablePair(StringTable primary, StringTable secondary)
        {
            this.primary = primary;
            this.secondary = secondary;
        }

        public StringTable Primary
        {
            get { return primary; }
        }

        public StringTable Secondary
        {
            get { return secondary; }
        }

        internal static StringTablePair Read(BinaryReader reader)
        {
            StringTable primary = StringTable.Read(reader);
            return new StringTablePair(primary, StringTable.Read(reader));
        }
    }

    /// <summary>Base of the compiled script modules: the local and global symbol tables.</summary>
    internal abstract class SerializedStateBase
    {
        private StringTablePair first;
        private StringTablePair second;
        protected MemoryStream sourceStream;

        /// <summary>Local function symbols.</summary>
        public StringTablePair First
        {
            get { return first; }
        }

        /// <summary>Global symbols.</summary>
        public StringTablePair Second
        {
            get { return second; }
        }

        protected void Load(BinaryReader reader)
        {
            first = StringTablePair.Read(reader);
            second = StringTablePair.Read(reader);
        }
    }

    /// <summary>Short-name renames of a module's symbols ("old=new" lines), prefixed and plain.</summary>
    internal class NameMapPair
    {
        internal class NameMap
        {
            private readonly Hashtable names = new Hashtable();

            internal void Add(string oldName, string newName)
            {
                names[oldName] = newName;
            }

            /// <summary>Copies the renames into the given table.</summary>
            public void CopyTo(Hashtable target)
            {
                lock (typeof(ScriptLibrary))
                {
                    foreach (DictionaryEntry entry in names)
                        target[entry.Key] = entry.Value;
                }
            }
        }

        private readonly NameMap prefixed = new NameMap();
        private readonly NameMap plain = new NameMap();

        public NameMap Prefixed
        {
            get { return prefixed; }
        }

        public NameMap Plain
        {
            get { return plain; }
        }

        /// <summary>Reads "old=new" lines; names starting with "_fx_" are the prefixed ones.</summary>
        public void Load(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    continue;
                string oldName = line.Substring(0, eq).Trim();
                string newName = line.Substring(eq + 1).Trim();
                (oldName.StartsWith("_fx_") ? prefixed : plain).Add(oldName, newName);
            }
        }
    }

    /// <summary>Generates short unique names: prefix + a, b, ..., z, aa, ab, ...</summary>
    internal class NameSequence
    {
        private readonly string prefix;
        private int next;

        public NameSequence(string prefix)
        {
            this.prefix = prefix;
        }

        public string Next
        {
            get
            {
                int n = next++;
                StringBuilder sb = new StringBuilder();
                do
                {
                    sb.Insert(0, (char)('a' + n % 26));
                    n = n / 26 - 1;
                } while (n >= 0);
                return prefix + sb.ToString();
            }
        }
    }

    /// <summary>
    /// Builds the compiled form of a client script module (the ".js.jm" layout <see cref="ScriptPackage"/> reads)
    /// from its plain source shipped as an embedded resource. In the source, $$D{name} declares a local
    /// function (the compiler appends "=function"), $$L{name} refers to a local function, $$V{name}
    /// declares a global and $$G{name} refers to a global; each becomes the symbol's short name at load time.
    /// </summary>
    internal static class ScriptModuleCompiler
    {
        private const byte LocalDeclaration = (byte)CodeKind.Code2;
        private const byte LocalReference = (byte)CodeKind.Code3;
        private const byte GlobalDeclaration = (byte)CodeKind.Code7;
        private const byte GlobalReference = (byte)CodeKind.Code8;

        private class SymbolList
        {
            public readonly ArrayList All = new ArrayList();
            public readonly ArrayList Declared = new ArrayList();

            public int IndexOf(ArrayList list, string name)
            {
                int index = list.IndexOf(name);
                if (index < 0)
                    index = list.Add(name);
                return index;
            }
        }

        public static Stream Compile(string alias, string source)
        {
            SymbolList locals = new SymbolList();
            SymbolList globals = new SymbolList();
            MemoryStream code = new MemoryStream();
            int pos = 0;
            while (pos < source.Length)
            {
                int marker = source.IndexOf("$$", pos, StringComparison.Ordinal);
                if (marker < 0 || marker + 3 >= source.Length || source[marker + 3] != '{')
                {
                    int end = marker < 0 ? source.Length : marker + 2;
                    WriteAscii(code, source.Substring(pos, end - pos));
                    pos = end;
                    continue;
                }
                WriteAscii(code, source.Substring(pos, marker - pos));
                char kind = source[marker + 2];
                int close = source.IndexOf('}', marker + 4);
                string name = source.Substring(marker + 4, close - marker - 4);
                byte op;
                int index;
                switch (kind)
                {
                    case 'D': op = LocalDeclaration; locals.IndexOf(locals.All, name); index = locals.IndexOf(locals.Declared, name); break;
                    case 'L': op = LocalReference; index = locals.IndexOf(locals.All, name); break;
                    case 'V': op = GlobalDeclaration; globals.IndexOf(globals.All, name); index = globals.IndexOf(globals.Declared, name); break;
                    case 'G': op = GlobalReference; index = globals.IndexOf(globals.All, name); break;
                    default: throw new FormatException("Unknown script marker $$" + kind);
                }
                code.WriteByte(op);
                code.Write(BitConverter.GetBytes(index), 0, 4);
                pos = close + 1;
            }
            // The loader reads all but the last byte of the code.
            code.WriteByte((byte)'\n');

            MemoryStream result = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(result);
            writer.Write(false);
            writer.Write(alias);
            WriteTable(writer, locals.All);
            WriteTable(writer, locals.Declared);
            WriteTable(writer, globals.All);
            WriteTable(writer, globals.Declared);
            writer.Write(false);
            writer.Write((int)code.Length);
            writer.Write(code.ToArray());
            writer.Flush();
            result.Position = 0;
            return result;
        }

        private static void WriteAscii(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteTable(BinaryWriter writer, ArrayList names)
        {
            writer.Write(names.Count);
            foreach (string name in names)
                writer.Write(name);
        }
    }
}
