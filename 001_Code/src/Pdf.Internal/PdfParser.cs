/*
 * Parses PDF syntax from a RewindableStream into PdfObject2 values such as numbers, names,
 * strings, arrays, dictionaries, references and streams. Every reader works on currentReader,
 * peeking or reading one byte at a time and pushing back with WriteByte/WriteBytes any byte it
 * does not consume, so the next reader starts exactly at the unread input. ReadObject dispatches
 * on the next non-whitespace byte to the specific readers, and ReadObjectOrReference and ReadArray
 * combine "number number R" triples into PdfReference values. ReadStream reads stream data by the
 * dictionary's Length and falls back to scanning for the end keyword when that length is missing
 * or wrong. Words that match no expected keyword go to the virtual ResolveKeyword before a parse
 * error is raised.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Pdf.Internal
{
	internal class PdfParser
	{
		private PdfDocumentCore document;

		/// <summary>
		/// Always the top of readerStack, or null once PopReader empties it; every read goes
		/// through this field.
		/// </summary>
		private RewindableStream currentReader;

		private Stack<RewindableStream> readerStack = new Stack<RewindableStream>();

		private static readonly byte[] EndStreamKeyword = new byte[]
		{
			101,
			110,
			100,
			115,
			116,
			114,
			101,
			97,
			109
		};

		/// <summary>
		/// The first three bytes match those of EndStreamKeyword; CopyStreamData relies on this
		/// when it branches after them.
		/// </summary>
		private static readonly byte[] EndObjKeyword = new byte[]
		{
			101,
			110,
			100,
			111,
			98,
			106
		};

		/// <summary>
		/// Optional word after a dictionary value; ReadDictionaryEntries consumes it and discards
		/// it.
		/// </summary>
		private const string DefKeyword = "def";

		protected const int SpaceChar = 32;

		public PdfParser(PdfDocumentCore document, RewindableStream reader)
		{
			this.document = document;
			this.PushReader(reader);
		}

		public PdfDocumentCore Document
		{
			get
			{
				return this.document;
			}
		}

		/// <summary>
		/// Readers nest: the pushed reader becomes current until PopReader restores the one beneath
		/// it.
		/// </summary>
		protected void PushReader(RewindableStream reader)
		{
			this.readerStack.Push(reader);
			this.currentReader = reader;
		}

		protected void PopReader()
		{
			this.readerStack.Pop();
			this.currentReader = this.readerStack.Count > 0 ? this.readerStack.Peek() : null;
		}

		/// <summary>
		/// The message carries the current reader's Position, so this must be called before any
		/// byte is pushed back that would move the reported offset.
		/// </summary>
		protected void ThrowParseError(object message)
		{
			throw new Exception(string.Format("Error parsing input stream at offset {0}. {1}", this.currentReader.Position, message.ToString()));
		}

		protected void ThrowExpected(object expected, object actual)
		{
			this.ThrowParseError(string.Format("Expected to read '{0}', actually got '{1}'.", expected, actual));
		}

		/// <summary>
		/// Throws only when the reader is already at its end; otherwise it returns and the caller
		/// carries on.
		/// </summary>
		protected void ThrowUnexpectedEnd(object expected)
		{
			bool atEnd = this.currentReader.AtEnd;
			if (atEnd)
			{
				bool hasExpected = expected != null;
				if (hasExpected)
				{
					this.ThrowParseError(string.Format("Expecting '{0}' but end of the file reached.", expected));
				}
				else
				{
					this.ThrowParseError("End of file reached");
				}
			}
		}

		public RewindableStream CurrentReader
		{
			get
			{
				return this.currentReader;
			}
		}

		/// <summary>
		/// Skips leading whitespace, then matches expected one character at a time, stopping at end
		/// of line, end of input or after expected.Length characters; a shorter match is returned
		/// without error. On the first mismatch the characters read so far are pushed back before
		/// the exception. Trailing CR/LF bytes are consumed and the first other byte is returned to
		/// the stream.
		/// </summary>
		protected string ReadExpectedText(string expected)
		{
			int next = this.currentReader.ReadByte();
			while (NameCharacters.IsWhiteSpace(next) && next != -1)
			{
				next = this.currentReader.ReadByte();
			}
			StringBuilder stringBuilder = new StringBuilder(expected.Length);
			int index = 0;
			while (!NameCharacters.IsEndOfLine(next) && next != -1 && index < expected.Length)
			{
				char c = (char)next;
				stringBuilder.Append(c);
				bool matches = expected[index] == c;
				if (matches)
				{
					index++;
				}
				else
				{
					this.currentReader.WriteBytes(stringBuilder.ToString());
					this.ThrowExpected(expected, stringBuilder);
				}
				next = this.currentReader.ReadByte();
			}
			while (NameCharacters.IsEndOfLine(next) && next != -1)
			{
				next = this.currentReader.ReadByte();
			}
			if (next != -1)
			{
				this.currentReader.WriteByte(next);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Throws if the reader is already at the end; the line break that ends the line is
		/// consumed but not returned.
		/// </summary>
		protected string ReadLineText()
		{
			this.ThrowUnexpectedEnd("New line");
			StringBuilder stringBuilder = new StringBuilder(11);
			int next;
			while ((next = this.currentReader.ReadByte()) >= 0)
			{
				bool isNewLine = NameCharacters.IsEndOfLine(next);
				if (isNewLine)
				{
					break;
				}
				stringBuilder.Append((char)next);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Skips bytes 0, 9, 10, 12, 13 and 32; byte 37 starts a comment that runs to end of line,
		/// and the comment texts are returned concatenated while their markers and line breaks are
		/// dropped.
		/// </summary>
		protected string SkipWhitespace()
		{
			StringBuilder stringBuilder = new StringBuilder();
			int next = this.currentReader.ReadByte();
			while (next == 0 || next == 9 || next == 12 || next == 10 || next == 13 || next == SpaceChar || next == 37)
			{
				bool isComment = next == 37;
				if (isComment)
				{
					next = this.currentReader.ReadByte();
					while (!NameCharacters.IsEndOfLine(next) && next != -1)
					{
						stringBuilder.Append((char)next);
						next = this.currentReader.ReadByte();
					}
				}
				else
				{
					next = this.currentReader.ReadByte();
				}
			}
			if (next != -1)
			{
				this.currentReader.WriteByte(next);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Collects bytes up to space, CR (13), LF (10), byte 60, NUL or end, and pushes the
		/// terminator back; any text ArrayHelper.ParseInt rejects becomes an "integer" parse error.
		/// </summary>
		protected int ReadInteger()
		{
			this.SkipWhitespace();
			int result = 0;
			StringBuilder stringBuilder = new StringBuilder();
			int next = this.currentReader.ReadByte();
			while (next != SpaceChar && next != 10 && next != 13 && next != 60 && next != 0 && next != -1)
			{
				stringBuilder.Append((char)next);
				next = this.currentReader.ReadByte();
			}
			if (next != -1)
			{
				this.currentReader.WriteByte(next);
			}
			try
			{
				result = ArrayHelper.ParseInt(stringBuilder.ToString());
			}
			catch
			{
				this.ThrowExpected("integer", stringBuilder);
			}
			return result;
		}

		/// <summary>
		/// Stops at whitespace or any IsDelimiter byte, which is pushed back; returns an empty
		/// string if the first byte is already one of them.
		/// </summary>
		protected string ReadWord()
		{
			this.SkipWhitespace();
			StringBuilder stringBuilder = new StringBuilder();
			int next = this.currentReader.ReadByte();
			while (next != -1 && !NameCharacters.IsWhiteSpace(next) && !this.IsDelimiter((char)next))
			{
				stringBuilder.Append((char)next);
				next = this.currentReader.ReadByte();
			}
			bool notAtEnd = next != -1;
			if (notAtEnd)
			{
				this.currentReader.WriteByte(next);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Unlike ReadWord, whitespace other than the delimiters listed in IsDelimiter (for example
		/// a form feed) does not end the keyword.
		/// </summary>
		protected string ReadKeyword()
		{
			this.SkipWhitespace();
			StringBuilder stringBuilder = new StringBuilder();
			int next = this.currentReader.ReadByte();
			while (!this.IsDelimiter((char)next) && !this.IsCloseBracket(next) && next != -1)
			{
				stringBuilder.Append((char)next);
				next = this.currentReader.ReadByte();
			}
			bool notAtEnd = next != -1;
			if (notAtEnd)
			{
				this.currentReader.WriteByte(next);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Stops after maxLength characters even inside a longer word: with maxLength 4, input
		/// "truest" yields "true" and leaves "st" unread.
		/// </summary>
		protected string ReadKeywordLimited(int maxLength)
		{
			this.SkipWhitespace();
			int next = this.currentReader.ReadByte();
			StringBuilder stringBuilder = new StringBuilder(maxLength);
			while (!NameCharacters.IsWhiteSpace(next) && !this.IsCloseBracket(next) && next != -1 && stringBuilder.Length < maxLength && next != 91 && next != 60 && next != 40 && next != 47)
			{
				stringBuilder.Append((char)next);
				next = this.currentReader.ReadByte();
			}
			bool notAtEnd = next != -1;
			if (notAtEnd)
			{
				this.currentReader.WriteByte(next);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The byte 0xFF counts as a delimiter too; ReadObject consumes it and yields null.
		/// </summary>
		protected bool IsDelimiter(char c)
		{
			switch (c)
			{
			case ' ':
			case '\r':
			case '\n':
			case '\t':
			case '>':
			case '<':
			case '[':
			case '/':
			case ']':
			case ')':
			case '(':
				return true;
			default:
				return c == '\u00ff';
			}
		}

		protected bool IsCloseBracket(int c)
		{
			return c == 93;
		}

		protected bool IsCloseBracket()
		{
			return this.IsCloseBracket(this.currentReader.PeekByte());
		}

		protected bool PeekDigit()
		{
			return NameCharacters.IsWhiteSpace(this.currentReader.PeekByte());
		}

		/// <summary>
		/// Reads one byte only to peek at the second, then pushes it back: a second '&lt;' means a
		/// dictionary, anything else goes to PdfString.ParseString.
		/// </summary>
		protected PdfObject2 ReadDelimitedValue()
		{
			PdfObject2 result = null;
			int next = this.currentReader.ReadByte();
			char c = (char)this.currentReader.PeekByte();
			this.currentReader.WriteByte(next);
			bool isString = c != '<';
			if (isString)
			{
				result = this.ReadStringLiteral();
			}
			else
			{
				result = this.ReadDictionary();
				this.SkipWhitespace();
			}
			return result;
		}

		protected PdfString ReadStringLiteral()
		{
			return PdfString.ParseString(this.currentReader);
		}

		/// <summary>
		/// Hook for words no reader recognises; returning null here makes the calling reader throw
		/// its "expected" error.
		/// </summary>
		protected virtual PdfObject2 ResolveKeyword(string err)
		{
			return null;
		}

		/// <summary>
		/// An unrecognised word is offered to ResolveKeyword before failing.
		/// </summary>
		protected PdfObject2 ReadNull()
		{
			PdfObject2 result = new PdfNull();
			string keyword = this.ReadKeyword();
			bool isOther = keyword != "null";
			if (isOther)
			{
				result = this.ResolveKeyword(keyword);
				if (result == null)
				{
					this.ThrowExpected("null", keyword);
				}
			}
			return result;
		}

		/// <summary>
		/// Chooses between the true and false branches by the already peeked first character, then
		/// reads at most that keyword's length.
		/// </summary>
		protected PdfObject2 ReadBoolean(char first)
		{
			PdfObject2 result = null;
			bool isTrue = first == 't';
			if (isTrue)
			{
				string keyword = this.ReadKeywordLimited(4);
				if (keyword == "true")
				{
					result = new PdfBoolean(true);
				}
				else
				{
					result = this.ResolveKeyword(keyword);
					if (result == null)
					{
						this.ThrowExpected("true", keyword);
					}
				}
			}
			else
			{
				string keyword = this.ReadKeywordLimited(5);
				if (keyword == "false")
				{
					result = new PdfBoolean(false);
				}
				else
				{
					result = this.ResolveKeyword(keyword);
					if (result == null)
					{
						this.ThrowExpected("false", keyword);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A lone R becomes a PdfReferenceKeyword marker; ReadArray later turns it and the two
		/// preceding numbers into a PdfReference.
		/// </summary>
		protected PdfObject2 ReadReferenceMarker()
		{
			PdfObject2 result = null;
			string word = this.ReadWord();
			bool isOther = word != "R";
			if (isOther)
			{
				result = this.ResolveKeyword(word);
				if (result == null)
				{
					this.ThrowExpected("R", word);
				}
			}
			else
			{
				result = new PdfReferenceKeyword();
			}
			return result;
		}

		/// <summary>
		/// Dispatches on the peeked byte without consuming it, so each reader sees its own opening
		/// character. Returns null at end of input and for a 0xFF byte.
		/// </summary>
		protected PdfObject2 ReadObject()
		{
			PdfObject2 result = null;
			this.SkipWhitespace();
			int next = this.currentReader.PeekByte();
			if (next == -1)
			{
				return null;
			}
			char c = (char)next;
			switch (c)
			{
			case '<':
				result = this.ReadDelimitedValue();
				break;
			case '[':
				result = this.ReadArray();
				break;
			case '(':
				result = this.ReadStringLiteral();
				break;
			case '/':
				result = this.ReadName();
				break;
			case 'n':
				result = this.ReadNull();
				break;
			case 'f':
			case 't':
				result = this.ReadBoolean(c);
				break;
			case 'R':
				result = this.ReadReferenceMarker();
				break;
			case '\u00ff':
				this.currentReader.ReadByte();
				return null;
			// Anything else is tried as a number first; a non-numeric word "endobj" yields
			// PdfNull2, unlike the PdfNull produced for "null".
			default:
				result = this.ReadNumber(c);
				if (result == null)
				{
					string word = this.ReadWord();
					if (word == "endobj")
					{
						return new PdfNull2();
					}
					result = this.ResolveKeyword(word);
					if (result == null)
					{
						this.ThrowExpected("number", word);
					}
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns null without consuming input unless the first character can begin a number. Then
		/// collects digits, signs, dots and exponent letters: "12" parses as an int, "1e5" has no
		/// dot so int parsing fails and it becomes float 100000, and text that neither parser
		/// accepts, such as "-", becomes PdfNumber(0).
		/// </summary>
		protected PdfObject2 ReadNumber(char first)
		{
			PdfObject2 result = null;
			bool notNumber = !char.IsDigit(first) && first != '-' && first != '+' && first != '.';
			if (notNumber)
			{
				return result;
			}
			StringBuilder stringBuilder = new StringBuilder();
			int next = this.currentReader.ReadByte();
			char c = (char)next;
			while (char.IsDigit(c) || c == '-' || c == '+' || c == '.' || c == 'E' || c == 'e')
			{
				stringBuilder.Append(c);
				next = this.currentReader.ReadByte();
				c = (char)next;
			}
			if (next != -1)
			{
				this.currentReader.WriteByte(next);
			}
			string number = stringBuilder.ToString();
			bool isInteger = number.IndexOf(".") < 0;
			if (isInteger)
			{
				int value = 0;
				if (int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				{
					return new PdfNumber(value);
				}
			}
			float value2 = 0f;
			if (float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value2))
			{
				return new PdfNumber(value2);
			}
			return new PdfNumber(0);
		}

		/// <summary>
		/// Loops over "/key value" pairs until the peeked byte is '&gt;', which is left unread for
		/// ReadDictionary. With namesOnly it stops at the first byte that does not start a key.
		/// </summary>
		protected PdfDictionary ReadDictionaryEntries(bool namesOnly)
		{
			this.SkipWhitespace();
			PdfDictionary dictionary = new PdfDictionary();
			bool done = false;
			while (!done)
			{
				this.SkipWhitespace();
				char c = (char)this.currentReader.PeekByte();
				bool stop = namesOnly && c != '/';
				if (stop)
				{
					break;
				}
				bool isEnd = c == '>';
				if (isEnd)
				{
					done = true;
				}
				else
				{
					// Stray bytes are skipped up to the next byte 47 or 62, which is pushed back
					// so the loop re-examines it; at end of input the entries read so far are
					// returned.
					bool notName = c != '/';
					if (notName)
					{
						int next = this.currentReader.ReadByte();
						while (next != -1 && next != 47 && next != 62)
						{
							next = this.currentReader.ReadByte();
						}
						if (next == -1)
						{
							break;
						}
						this.currentReader.WriteByte(next);
					}
					else
					{
						string key = this.ReadName().ToString();
						// A value that fails to parse comes back null and its key is dropped; a
						// repeated key keeps the later value.
						PdfObject2 value = this.ReadObjectOrReference();
						this.SkipWhitespace();
						// A following word starting with 'd' is read in full; anything other than
						// "def" is pushed back untouched.
						bool startsWithD = (ushort)this.currentReader.PeekByte() == 100;
						if (startsWithD)
						{
							string keyword = this.ReadKeyword();
							bool notDef = keyword != DefKeyword;
							if (notDef)
							{
								this.currentReader.WriteBytes(keyword);
							}
							else
							{
								this.SkipWhitespace();
							}
						}
						if (value != null)
						{
							dictionary[key] = value;
						}
					}
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Requires two opening and two closing angle brackets around the entries; each mismatch is
		/// reported with the character actually read.
		/// </summary>
		protected PdfDictionary ReadDictionary()
		{
			char c = (char)this.currentReader.ReadByte();
			if (c != '<')
			{
				this.ThrowExpected("<", c);
			}
			c = (char)this.currentReader.ReadByte();
			if (c != '<')
			{
				this.ThrowExpected("<", c);
			}
			PdfDictionary result = this.ReadDictionaryEntries(false);
			c = (char)this.currentReader.ReadByte();
			if (c != '>')
			{
				this.ThrowExpected(">", c);
			}
			c = (char)this.currentReader.ReadByte();
			if (c != '>')
			{
				this.ThrowExpected(">", c);
			}
			return result;
		}

		/// <summary>
		/// A '#' followed by two hex digits is decoded to one character, so "/A#20B" gives "A",
		/// char 0x20, "B". If the two bytes are not both hex, the '#' is kept literally, the second
		/// byte is pushed back and the first is processed next as an ordinary character.
		/// </summary>
		protected PdfName ReadName()
		{
			int next = this.currentReader.ReadByte();
			if ((ushort)next != 47)
			{
				this.ThrowExpected("/", next);
			}
			StringBuilder stringBuilder = new StringBuilder();
			next = this.currentReader.ReadByte();
			while (next != -1)
			{
				char c = (char)next;
				bool isEscape = c == '#';
				if (!isEscape)
				{
					if (this.IsDelimiter(c))
					{
						break;
					}
					stringBuilder.Append(c);
					next = this.currentReader.ReadByte();
				}
				else
				{
					char high = (char)this.currentReader.ReadByte();
					char low = (char)this.currentReader.ReadByte();
					bool isHex = NameCharacters.IsHexDigit(high) && NameCharacters.IsHexDigit(low);
					if (!isHex)
					{
						this.currentReader.WriteByte(low);
						next = high;
						stringBuilder.Append(c);
					}
					else
					{
						string hex = high.ToString() + low.ToString();
						try
						{
							stringBuilder.Append((char)ArrayHelper.ParseHex(hex));
						}
						catch (Exception)
						{
							this.ThrowExpected("hex number", hex);
						}
						next = this.currentReader.ReadByte();
					}
				}
			}
			if (next != -1)
			{
				this.currentReader.WriteByte(next);
			}
			return new PdfName(stringBuilder.ToString());
		}

		/// <summary>
		/// Any exception from the first ReadObject is swallowed and null returned. If the next byte
		/// is a digit, two numbers followed by 'R' become a reference ("5 0 R" gives key 5, 0);
		/// followed by "obj", the object after it is read and discarded and the reference is still
		/// returned.
		/// </summary>
		protected PdfObject2 ReadObjectOrReference()
		{
			PdfObject2 first;
			try
			{
				first = this.ReadObject();
			}
			catch
			{
				return null;
			}
			this.SkipWhitespace();
			char c = (char)this.currentReader.PeekByte();
			bool notDigit = c < '0' || c > '9';
			if (notDigit)
			{
				return first;
			}
			object second = this.ReadObject();
			this.SkipWhitespace();
			char marker = (char)this.currentReader.ReadByte();
			if (marker != 'R')
			{
				bool isObject = false;
				if (marker == 'o')
				{
					string rest = this.currentReader.ReadString(2);
					if (rest == "bj")
					{
						isObject = true;
						this.ReadObject();
					}
				}
				if (!isObject)
				{
					this.ThrowExpected("R", marker);
				}
			}
			PdfObjectKey key = new PdfObjectKey(((PdfNumber)first).IntValue, ((PdfNumber)second).IntValue);
			return new PdfReference(this, key);
		}

		/// <summary>
		/// Items are read until a close bracket or a byte value of 0 or less; the bracket is
		/// consumed afterwards.
		/// </summary>
		protected PdfArray ReadArray()
		{
			char c = (char)this.currentReader.ReadByte();
			if (c != '[')
			{
				this.ThrowExpected("[", c);
			}
			List<PdfObject2> list = new List<PdfObject2>();
			PdfObject2 item = null;
			this.SkipWhitespace();
			int next;
			while ((next = this.currentReader.PeekByte()) > 0 && (ushort)next != 93)
			{
				item = this.ReadObject();
				// An R marker takes the two preceding numbers off the list as object number and
				// generation: "[1 0 R 7]" becomes a reference to 1 0 followed by 7. With fewer
				// than two numbers before it, the marker is dropped along with any single number
				// it removed.
				if (item is PdfReferenceKeyword)
				{
					if (list.Count > 0 && list[list.Count - 1] is PdfNumber)
					{
						int generation = ((PdfNumber)list[list.Count - 1]).IntValue;
						list.RemoveAt(list.Count - 1);
						if (list.Count > 0 && list[list.Count - 1] is PdfNumber)
						{
							int objectNumber = ((PdfNumber)list[list.Count - 1]).IntValue;
							list.RemoveAt(list.Count - 1);
							PdfObjectKey key = new PdfObjectKey(objectNumber, generation);
							item = new PdfReference(this, key);
						}
						else
						{
							item = null;
						}
					}
					else
					{
						item = null;
					}
				}
				if (item != null)
				{
					list.Add(item);
				}
				this.SkipWhitespace();
			}
			this.currentReader.ReadByte();
			this.SkipWhitespace();
			return new PdfArray(list);
		}

		/// <summary>
		/// A direct number is returned as is; a reference is resolved through objects when given,
		/// else through the document, and anything that does not end as a PdfNumber gives null.
		/// </summary>
		protected int? ResolveLength(PdfDictionary dictionary, Dictionary<PdfObjectKey, PdfObject2> objects)
		{
			PdfObject2 value = dictionary["Length"];
			if (value is PdfReference)
			{
				PdfReference reference = (PdfReference)value;
				PdfObjectKey key = reference.ReferencedObject;
				if (key != null)
				{
					if (objects != null)
					{
						objects.TryGetValue(key, out value);
					}
					else
					{
						value = this.document.FindObject(key);
					}
				}
			}
			if (value is PdfNumber)
			{
				return ((PdfNumber)value).IntValue;
			}
			return null;
		}

		/// <summary>
		/// After the "stream" keyword, spaces and then one CRLF, lone LF or lone CR are consumed,
		/// so the data starts at the next byte; position records that start.
		/// </summary>
		protected PdfStream ReadStream(PdfDictionary dictionary)
		{
			string keyword = this.ReadKeyword();
			if (keyword != "stream")
			{
				this.ThrowExpected("stream", keyword);
			}
			int next = this.currentReader.ReadByte();
			while (next == SpaceChar)
			{
				next = this.currentReader.ReadByte();
			}
			if (next == 13)
			{
				next = this.currentReader.ReadByte();
				if (next != 10)
				{
					this.currentReader.WriteByte(next);
				}
			}
			else if (next != 10)
			{
				this.currentReader.WriteByte(next);
			}
			byte[] bytes = null;
			int? length = this.ResolveLength(dictionary, null);
			SortOrder order = SortOrder.None;
			int position = this.CurrentReader.Position;
			try
			{
				this.ReadStreamBytes(length, out bytes, out order);
			}
			catch
			{
				bool canRetry = length != null && length.GetValueOrDefault() > 0 && bytes != null;
				if (!canRetry)
				{
					throw;
				}
				this.currentReader.WriteBytes(bytes);
				length = null;
				this.ReadStreamBytes(length, out bytes, out order);
			}
			return new PdfStream(dictionary, bytes, position, order);
		}

		/// <summary>
		/// With a positive length, reads in chunks of at most 81920 bytes; a short read is pushed
		/// back whole and the end-keyword scan is used instead. data and the return value are the
		/// same array.
		/// </summary>
		private byte[] ReadStreamBytes(int? length, out byte[] data, out SortOrder order)
		{
			data = null;
			int position = this.currentReader.Position;
			order = SortOrder.None;
			bool hasLength = length != null && length.GetValueOrDefault() > 0;
			if (hasLength)
			{
				MemoryStream buffer = new MemoryStream();
				byte[] chunk = new byte[Math.Min(length.Value, 81920)];
				int remaining = length.Value;
				while (remaining > 0)
				{
					int read = this.currentReader.ReadBytes(chunk, 0, Math.Min(chunk.Length, remaining));
					if (read <= 0)
					{
						break;
					}
					buffer.Write(chunk, 0, read);
					remaining -= read;
				}
				data = buffer.ToArray();
				int count = data.Length;
				if (count < length.GetValueOrDefault())
				{
					this.currentReader.WriteBytes(data, 0, count);
					data = null;
				}
			}
			if (data == null)
			{
				MemoryStream memoryStream = new MemoryStream();
				order = this.DecodeStream(memoryStream);
				data = memoryStream.ToArray();
			}
			// After the data the next keyword should be "endstream". A keyword starting with
			// "endobj" is pushed back for the object reader; one with text glued after "endstream"
			// has that tail pushed back. Any other word means the length was wrong, so the reader
			// rewinds to position and rescans.
			this.SkipWhitespace();
			string keyword = this.ReadKeyword();
			if (keyword != "endstream")
			{
				if (keyword.StartsWith("endobj"))
				{
					this.currentReader.WriteBytes(keyword);
				}
				else if (keyword.StartsWith("endstream"))
				{
					string rest = keyword.Substring(9);
					this.currentReader.WriteBytes(rest);
				}
				else if (hasLength)
				{
					this.currentReader.Position = position;
					MemoryStream memoryStream2 = new MemoryStream();
					order = this.DecodeStream(memoryStream2);
					data = memoryStream2.ToArray();
					string endKeyword = this.ReadKeyword();
					if (endKeyword != "endstream")
					{
						this.currentReader.WriteBytes(endKeyword);
					}
				}
			}
			return data;
		}

		/// <summary>
		/// The returned order is whatever PdfLineWriter reports as PendingEol after all data has
		/// been written.
		/// </summary>
		protected SortOrder DecodeStream(MemoryStream output)
		{
			PdfLineWriter writer = new PdfLineWriter(output);
			this.CopyStreamData(writer);
			return writer.PendingEol;
		}

		/// <summary>
		/// Copies bytes to writer until the full byte sequence of EndStreamKeyword or EndObjKeyword
		/// is read; that sequence is pushed back for the caller's ReadKeyword and not written.
		/// </summary>
		private void CopyStreamData(PdfLineWriter writer)
		{
			int next;
			do
			{
				next = this.currentReader.ReadByte();
				if (next == 101)
				{
					next = this.currentReader.ReadByte();
					if (next == 110)
					{
						next = this.currentReader.ReadByte();
						if (next == 100)
						{
							next = this.currentReader.ReadByte();
							if (next == 115)
							{
								next = this.currentReader.ReadByte();
								if (next == 116)
								{
									next = this.currentReader.ReadByte();
									if (next == 114)
									{
										next = this.currentReader.ReadByte();
										if (next == 101)
										{
											next = this.currentReader.ReadByte();
											if (next == 97)
											{
												next = this.currentReader.ReadByte();
												if (next == 109)
												{
													this.currentReader.WriteBytes(EndStreamKeyword);
													break;
												}
												else
												{
													writer.WriteBytes(EndStreamKeyword, 0, 8);
												}
											}
											else
											{
												writer.WriteBytes(EndStreamKeyword, 0, 7);
											}
										}
										else
										{
											writer.WriteBytes(EndStreamKeyword, 0, 6);
										}
									}
									else
									{
										writer.WriteBytes(EndStreamKeyword, 0, 5);
									}
								}
								else
								{
									writer.WriteBytes(EndStreamKeyword, 0, 4);
								}
							}
							else
							{
								if (next == 111)
								{
									next = this.currentReader.ReadByte();
									if (next == 98)
									{
										next = this.currentReader.ReadByte();
										if (next == 106)
										{
											this.currentReader.WriteBytes(EndObjKeyword);
											break;
										}
										else
										{
											writer.WriteBytes(EndObjKeyword, 0, 5);
										}
									}
									else
									{
										writer.WriteBytes(EndObjKeyword, 0, 4);
									}
								}
								else
								{
									writer.WriteByte(101);
									writer.WriteByte(110);
									writer.WriteByte(100);
								}
							}
						}
						else
						{
							writer.WriteByte(101);
							writer.WriteByte(110);
						}
					}
					else
					{
						writer.WriteByte(101);
					}
				}
				if (next != -1)
				{
					writer.WriteByte((byte)next);
				}
			}
			while (next != -1);
		}
	}
}
