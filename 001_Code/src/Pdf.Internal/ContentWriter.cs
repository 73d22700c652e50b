/*
 * Buffers PDF object text in memory as bytes, putting the current number of indent spaces before
 * the first write on each line and ending lines with CR LF. Every write goes through WriteIndent,
 * which pays out the indent once per line, and WriteLine re-arms it. Text is UTF-8 and formatting
 * uses the invariant culture.
 */
using System.IO;
using System.Globalization;
using System.Text;

using VELTELIX.Pdf;
namespace Pdf.Internal {
	//用于输出对象的缓冲区
	internal class ContentWriter {
		//缩进级别
		int indentLevel;

		//输出流
		MemoryStream stream = new MemoryStream();

		//当前位置是否是行首
		bool atLineStart = true;

		//主对象
		PdfObjectKey objectKey;

		//安全对象
		PdfDocumentSecurity security;

		/// <summary>
		/// With no key and no security, Encrypt returns its input unchanged.
		/// </summary>
		public ContentWriter() : this(null, null) { }

		public ContentWriter(PdfObjectKey objectKey, PdfDocumentSecurity security) {
			this.objectKey = objectKey;
			this.security = security;
		}

		//返回内容
		public byte[] GetBytes() {
			return this.stream.ToArray();
		}

		//输出到指定的流
		public int WriteTo(Stream output) {
			byte[] b = this.GetBytes();
			output.Write(b, 0, b.Length);
			return b.Length;
		}

		//是否是行首
		public bool AtLineStart {
			get {
				return this.atLineStart;
			}
		}

		//增加或减少缩进
		public void Indent(int delta) {
			// The level never goes below zero: at level 1, Indent(-3) gives 0.
			this.indentLevel += delta;
			if(this.indentLevel < 0)
				this.indentLevel = 0;
		}

		//输出缩进
		private void WriteIndent() {
			if(this.atLineStart) {
				this.atLineStart = false;
				for(int i = 0; i < this.indentLevel; i++) {
					this.stream.WriteByte((byte)' ');
				}
			}
		}

		//输出单个字符
		public void Write(char value) {
			this.WriteIndent();
			// The char is written as a single byte.
			this.stream.WriteByte((byte)value);
		}

		public void Write(byte value) {
			this.WriteIndent();
			this.stream.WriteByte(value);
		}

		//输出字符串
		public void Write(string text) {
			this.WriteIndent();
			byte[] encoded = Encoding.UTF8.GetBytes(text);
			this.stream.Write(encoded, 0, encoded.Length);
		}

		//输出字符串（格式化）
		public void Write(string format, params object[] args) {
			string s = string.Format(CultureInfo.InvariantCulture, format, args);
			this.Write(s);
		}

		//输出后换行
		public void WriteLine(string text) {
			if(text != null)
				this.Write(text);
			// CR LF goes through Write(byte), so a blank WriteLine at line start still emits the
			// indent: at level 2, WriteLine() writes two spaces, then CR LF.
			this.Write((byte)(13));
			this.Write((byte)(10));
			this.atLineStart = true;
		}

		//换行
		public void WriteLine() {
			this.WriteLine(null);
		}

		//输出后换行
		public void WriteLine(string format, params object[] args) {
			string s = string.Format(CultureInfo.InvariantCulture, format, args);
			this.WriteLine(s);
		}

		//输出字节数组
		public void Write(byte[] data) {
			this.WriteIndent();
			this.stream.Write(data, 0, data.Length);
		}

		//如果有加密，就加密数据
		public byte[] Encrypt(byte[] data) {
			if(this.security == null)
				return data;

			MemoryStream input = new MemoryStream(data);
			MemoryStream output = new MemoryStream();

			// When security is set, objectKey must be set too, because its number and generation
			// are read here.
			this.security.CryptData(this.objectKey.Number, this.objectKey.Generation, input, output, true);

			return output.ToArray();
		}

		// 获取或设置当前流位置
		public int Position {
			get {
				return (int)this.stream.Position;
			}
			set {
				//修改为指定长度（大则补，小则删）
				byte[] buf = new byte[value];
				this.stream.Seek(0, SeekOrigin.Begin);
				this.stream.Read(buf, 0, buf.Length);
				this.stream = new MemoryStream();
				this.stream.Write(buf, 0, buf.Length);
			}
		}
	}
}
