/*
 * Writes PDF objects into a ContentWriter, with one space between consecutive items, and can mark
 * the output and rewind to that mark. An operator is written only when valid, as the objects its
 * Serialize fills in, each separated in turn.
 */
using System.Collections.Generic;
using VELTELIX.Pdf;

namespace Pdf.Internal {
	//PDF对象写入器
	internal class ObjectWriter {
		//缓冲区
		ContentWriter writer;

		//当前位置是否是开头（上个字符未输出）
		bool atStart;

		public ObjectWriter() {
			this.writer = new ContentWriter();
			this.atStart = true;
		}

		//如果上个字符未输出则输出一个空格
		public void WriteSeparator() {
			if(!this.atStart)
				this.writer.Write(' ');
			this.atStart = false;
		}

		public ObjectWriter(ContentWriter writer) {
			// atStart stays false here, so even the first item gets a leading space.
			this.writer = writer;
		}

		//获取数据缓冲流
		public ContentWriter Writer {
			get {
				return this.writer;
			}
		}

		//输出指定对象
		public void Write(PdfObject2 obj) {
			this.WriteSeparator();
			obj.WriteObject(this.writer);
		}

		//输出指定对象（数组方式）
		public void Write(PdfOperator op) {
			if(!op.IsValid())
				return;

			List<PdfObject2> obj = new List<PdfObject2>();
			op.Serialize(obj);

			for(int i = 0; i < obj.Count; i++) {
				this.Write(obj[i]);
			}
		}

		//输出指定数据
		public void Write(byte[] data) {
			this.WriteSeparator();
			this.writer.Write(data);
		}

		//输出指定对象
		public void Write(PdfOperator[] ops) {
			for(int i = 0; i < ops.Length; i++) {
				this.Write(ops[i]);
			}
		}

		public ScanPosition SaveState() {
			return new ScanPosition() {
				Offset = this.writer.Position,
				Done = this.atStart
			};
		}

		public void RestoreState(ScanPosition state) {
			// Truncates the buffer to the saved length, dropping everything written since
			// SaveState.
			this.writer.Position = state.Offset;
			this.atStart = state.Done;
		}
	}
}
