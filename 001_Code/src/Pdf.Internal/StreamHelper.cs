using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
    // Reads a whole PDF file into a document: every indirect object ("n g obj ... endobj"), the
    // objects of object streams and the trailers (trailer dictionaries and cross-reference
    // streams). The file is read front to back, so the objects of incremental updates replace
    // the earlier versions, and files with a damaged cross-reference table load as well.
    internal class StreamHelper : PdfParser
    {
        private PdfObject2 recoveredObject;
        private PdfDictionary encryptDictionary;
        private PdfArray documentId;
        // The object streams and every object read after the first one, in file order.
        private readonly List<PdfObject2> objectStreams = new List<PdfObject2>();

        public StreamHelper(PdfDocumentCore document, RewindableStream reader)
            : base(document, reader)
        {
        }

        // An object the parser had to make up to open the file (none: null).
        public PdfObject2 GetRecoveredObject()
        {
            return this.recoveredObject;
        }

        // The Encrypt dictionary of the file (written unencrypted), or null.
        public PdfDictionary GetEncryptDictionary()
        {
            return this.encryptDictionary;
        }

        private byte[] ReadAll()
        {
            RewindableStream reader = this.CurrentReader;
            reader.Position = 0;
            MemoryStream output = new MemoryStream();
            byte[] buffer = new byte[65536];
            int read;
            while ((read = reader.ReadBytes(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, read);
            reader.Position = 0;
            return output.ToArray();
        }

        private static bool IsWhite(byte c)
        {
            return NameCharacters.IsWhiteSpace(c);
        }

        private static bool IsDigit(byte c)
        {
            return c >= '0' && c <= '9';
        }

        private static bool Matches(byte[] data, int pos, string word)
        {
            if (pos < 0 || pos + word.Length > data.Length) return false;
            for (int i = 0; i < word.Length; i++)
                if (data[pos + i] != word[i]) return false;
            int end = pos + word.Length;
            return end == data.Length || IsWhite(data[end]) || "<[/(%".IndexOf((char)data[end]) >= 0;
        }

        // Reads the object number and generation in front of an "obj" keyword at pos.
        private static bool ReadObjectHeader(byte[] data, int pos, out int number, out int generation)
        {
            number = generation = 0;
            int i = pos - 1;
            if (i < 0 || !IsWhite(data[i])) return false;
            while (i >= 0 && IsWhite(data[i])) i--;
            int end = i;
            while (i >= 0 && IsDigit(data[i])) i--;
            if (end == i || end - i > 6) return false;
            generation = int.Parse(Encoding.ASCII.GetString(data, i + 1, end - i));
            if (i < 0 || !IsWhite(data[i])) return false;
            while (i >= 0 && IsWhite(data[i])) i--;
            end = i;
            while (i >= 0 && IsDigit(data[i])) i--;
            if (end == i || end - i > 10) return false;
            if (i >= 0 && !IsWhite(data[i]) && data[i] != '>' && data[i] != ']' && data[i] != ')') return false;
            number = int.Parse(Encoding.ASCII.GetString(data, i + 1, end - i));
            return true;
        }

        // Reads the file.
        public void ReadFile(bool incremental, bool strict, PdfDocumentSecurity security)
        {
            byte[] data = this.ReadAll();
            if (data.Length < 8 || !Encoding.ASCII.GetString(data, 0, Math.Min(1024, data.Length)).Contains("%PDF-"))
                throw new Exception("The input is not a PDF file.");
            int pos = 0;
            int objects = 0;
            while (pos < data.Length)
            {
                if (data[pos] == 'o' && Matches(data, pos, "obj"))
                {
                    int number, generation;
                    if (ReadObjectHeader(data, pos, out number, out generation))
                    {
                        this.CurrentReader.Position = pos + 3;
                        PdfObject2 obj = this.ReadIndirectBody();
                        if (obj != null)
                        {
                            obj.SetOwner(new PdfObjectKey(number, generation));
                            this.Document.AddObject(obj);
                            objects++;
                            this.OnObjectRead(obj);
                            pos = Math.Max(pos + 3, this.CurrentReader.Position);
                            continue;
                        }
                    }
                }
                else if (data[pos] == 't' && Matches(data, pos, "trailer"))
                {
                    this.CurrentReader.Position = pos + 7;
                    try
                    {
                        PdfDictionary trailer = this.ReadObject() as PdfDictionary;
                        if (trailer != null) this.RegisterTrailer(trailer);
                    }
                    catch (Exception)
                    {
                        // A damaged trailer: the objects still load.
                    }
                    pos = Math.Max(pos + 7, this.CurrentReader.Position);
                    continue;
                }
                pos++;
            }
            if (objects == 0) throw new Exception("No PDF objects found in the input.");
            if (this.encryptDictionary != null)
            {
                // An encrypted document opens with its password (standard handler, AES); the strings and
                // streams of every object are decrypted with the object's key.
                security.Authenticate(this.encryptDictionary, this.documentId);
                foreach (PdfObject2 obj in new List<PdfObject2>(this.Document.GetObjects()))
                {
                    if (obj == this.encryptDictionary || obj.IndirectObject == null || (obj is PdfStream && ((PdfStream)obj).TypeName == "XRef")) continue;
                    Decrypt(obj, security, obj.IndirectObject.Number, obj.IndirectObject.Generation);
                }
            }
            // Object streams are read once decrypted; an object read after one of them is put back where its
            // older version in that stream replaced it.
            foreach (PdfObject2 obj in this.objectStreams)
            {
                if (obj is PdfStream && ((PdfStream)obj).TypeName == "ObjStm") ReadObjectStream(this.Document, (PdfStream)obj);
                else if (obj.ListLink == null) this.Document.AddObject(obj);
            }
        }

        private static void Decrypt(PdfObject2 value, PdfDocumentSecurity security, int number, int generation)
        {
            if (value is PdfString || value is PdfStream) value.Encrypt(security, number, generation);
            if (value is PdfDictionary)
                foreach (KeyValuePair<string, PdfObject2> entry in (PdfDictionary)value) Decrypt(entry.Value, security, number, generation);
            else if (value is PdfArray)
                foreach (PdfObject2 item in (PdfArray)value) Decrypt(item, security, number, generation);
        }

        private void OnObjectRead(PdfObject2 obj)
        {
            PdfStream stream = obj as PdfStream;
            if (this.objectStreams.Count > 0 || (stream != null && stream.TypeName == "ObjStm")) this.objectStreams.Add(obj);
            if (stream == null) return;
            if (stream.TypeName == "XRef") this.RegisterTrailer(stream);
        }

        private void RegisterTrailer(PdfDictionary trailer)
        {
            this.Document.RegisterTrailer(trailer);
            if (trailer["ID"].Resolved is PdfArray) this.documentId = (PdfArray)trailer["ID"].Resolved;
            PdfObject2 encrypt = trailer["Encrypt"];
            if (encrypt is PdfDictionary) this.encryptDictionary = (PdfDictionary)encrypt;
            else if (encrypt is PdfReference)
            {
                PdfObjectKey key = ((PdfReference)encrypt).ReferencedObject;
                this.encryptDictionary = (key != null ? this.Document.FindObject(key) : null) as PdfDictionary ?? new PdfDictionary();
            }
        }

        // Reads the value after "obj" (a stream if "stream" follows) up to "endobj".
        private PdfObject2 ReadIndirectBody()
        {
            try
            {
                PdfObject2 value = this.ReadObject();
                if (value == null || value is PdfNull2) return new PdfNull();
                this.SkipWhitespace();
                PdfDictionary dictionary = value as PdfDictionary;
                if (dictionary != null && this.CurrentReader.PeekByte() == 's')
                    value = this.ReadStream(dictionary);
                this.SkipWhitespace();
                if (this.CurrentReader.PeekByte() == 'e')
                {
                    string keyword = this.ReadKeyword();
                    if (keyword != "endobj") this.CurrentReader.WriteBytes(keyword);
                }
                return value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Reads the indirect object at the current position.
        public PdfObject2 ReadIndirectObject()
        {
            int number = this.ReadInteger();
            int generation = this.ReadInteger();
            this.ReadExpectedText("obj");
            PdfObject2 obj = this.ReadIndirectBody();
            if (obj == null) this.ThrowParseError("Invalid object.");
            obj.SetOwner(new PdfObjectKey(number, generation));
            return obj;
        }

        // Reads the objects of an object stream into the document.
        public static void ReadObjectStream(PdfDocumentCore document, PdfStream objectStream)
        {
            if (objectStream == null) return;
            int count = objectStream.GetInt("N", 0);
            int first = objectStream.GetInt("First", 0);
            byte[] data = objectStream.DecodedData;
            StreamHelper parser = new StreamHelper(document, new RewindableStream(new MemoryStream(data)));
            int[] numbers = new int[count];
            int[] offsets = new int[count];
            for (int i = 0; i < count; i++)
            {
                numbers[i] = parser.ReadInteger();
                offsets[i] = parser.ReadInteger();
            }
            for (int i = 0; i < count; i++)
            {
                parser.CurrentReader.Position = first + offsets[i];
                PdfObject2 obj;
                try
                {
                    obj = parser.ReadObject();
                }
                catch (Exception)
                {
                    continue;
                }
                if (obj == null) continue;
                obj.SetOwner(new PdfObjectKey(numbers[i], 0));
                document.AddObject(obj);
            }
        }

        // The subsection list of a cross-reference stream (its Index entry), null if it has none.
        public static PdfArray GetXrefIndex(PdfStream stream)
        {
            return stream.GetDictionary<PdfArray>("Index", false);
        }
    }

    // Reads the tokens of a content stream: operands and operator keywords (as PdfRawToken);
    // an inline image (BI ... ID data) becomes a PdfStream before its EI operator.
    internal class PdfTokenReader : PdfParser
    {
        public PdfTokenReader(PdfDocumentCore document, RewindableStream reader)
            : base(document, reader)
        {
        }

        protected override PdfObject2 ResolveKeyword(string keyword)
        {
            if (string.IsNullOrEmpty(keyword)) return null;
            if (keyword == "BI") return this.ReadInlineImage();
            return new PdfRawToken(keyword);
        }

        private PdfObject2 ReadInlineImage()
        {
            PdfDictionary dictionary = this.ReadDictionaryEntries(true);
            this.ReadExpectedText("ID");
            RewindableStream reader = this.CurrentReader;
            reader.ReadByte();
            MemoryStream data = new MemoryStream();
            int previous = ' ';
            while (true)
            {
                int c = reader.ReadByte();
                if (c == -1) break;
                if (c == 'E' && NameCharacters.IsWhiteSpace(previous) && reader.PeekByte() == 'I')
                {
                    reader.WriteByte(c);
                    break;
                }
                data.WriteByte((byte)c);
                previous = c;
            }
            byte[] bytes = data.ToArray();
            int length = bytes.Length;
            if (length > 0 && NameCharacters.IsWhiteSpace(bytes[length - 1])) length--;
            byte[] imageData = new byte[length];
            Array.Copy(bytes, imageData, length);
            return new PdfStream(dictionary, imageData);
        }
    }
}
