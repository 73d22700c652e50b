/*
 * Finds Type0 fonts that use Identity-H encoding, have descendant fonts and a ToUnicode stream,
 * and whose embedded TrueType programs pass validation, then merges fonts sharing a base name and
 * descriptor metrics into one font program. The constructor does all the work: it gathers
 * candidates into CidFontInfo records, discards invalid ones, and sorts them so equal keys sit
 * together. Each run of equal keys is merged by CidFontInfo.MergeFonts and stored as a new
 * FlateDecode stream. Every original FontFile2 stream in that run is registered through AddMapping
 * against the new stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Pdf.Internal
{
	internal class Type0FontMerger : ObjectRemapper
	{
		/// <summary>
		/// When true, an exception while parsing a font program in CidFontInfo propagates instead
		/// of marking that font invalid.
		/// </summary>
		internal static bool ThrowOnFontError;

		private Endianness endianness;

		public Type0FontMerger(PdfDocumentCore document, Endianness endianness)
			: base(document)
		{
			this.endianness = endianness;
			// KeepFonts skips the scan entirely, so the constructor adds no mappings.
			if (endianness != Endianness.KeepFonts)
			{
				List<Type0FontMerger.CidFontInfo> list = new List<Type0FontMerger.CidFontInfo>();
				foreach (PdfObject2 item in document.GetObjects())
				{
					PdfDictionary dictionary = item as PdfDictionary;
					if (dictionary != null && !(dictionary.TypeName != "Font") && !(dictionary.SubtypeName != "Type0") && !(dictionary.GetString("Encoding") != "Identity-H") && dictionary.GetDictionary<PdfObject2>("DescendantFonts", false) != null)
					{
						if (dictionary.GetDictionary<PdfObject2>("ToUnicode", false) != null)
						{
							list.Add(new Type0FontMerger.CidFontInfo(dictionary));
						}
					}
				}
				// Decrementing i after RemoveAt revisits the slot the next element shifted into,
				// so consecutive invalid entries are all removed.
				for (int i = 0; i < list.Count; i++)
				{
					if (!list[i].IsValid)
					{
						list.RemoveAt(i);
						i--;
					}
				}
				// Merging needs at least two fonts; with zero or one candidate nothing is added.
				if (list.Count <= 1)
				{
					return;
				}
				// Sorting by base name, then by metrics key, places fonts with identical keys next
				// to each other, which the run detection below relies on.
				list.Sort((Type0FontMerger.CidFontInfo first, Type0FontMerger.CidFontInfo second) =>
				{
					int comparison = string.Compare(first.BaseFontName, second.BaseFontName);
					if (comparison != 0)
					{
						return comparison;
					}
					return string.Compare(first.DescriptorMetrics, second.DescriptorMetrics);
				});
				// Each outer pass may start a run at k, and the inner loop advances k past every
				// following entry whose keys equal the run's first entry. For keys A, A, B: at k=0
				// the group becomes [A, A] and k moves to 1. Next becomes B, so the loop stops.
				// The for increment then sets k to 2, which ends the scan.
				for (int k = 0; k < list.Count - 1; k++)
				{
					Type0FontMerger.CidFontInfo current = list[k];
					Type0FontMerger.CidFontInfo next = list[k + 1];
					List<Type0FontMerger.CidFontInfo> group = null;
					while (current.BaseFontName == next.BaseFontName && current.DescriptorMetrics == next.DescriptorMetrics)
					{
						if (group == null)
						{
							group = new List<Type0FontMerger.CidFontInfo>();
							group.Add(current);
							group.Add(next);
						}
						else
						{
							group.Add(next);
						}
						k++;
						if (k >= list.Count - 1)
						{
							break;
						}
						next = list[k + 1];
					}
					if (group != null)
					{
						Type0FontMerger.CidFontInfo[] fonts = group.ToArray();
						byte[] mergedData = Type0FontMerger.CidFontInfo.MergeFonts(fonts);
						// A null result means the group could not be merged, and its fonts keep
						// their own programs.
						if (mergedData != null)
						{
							PdfStream stream = new PdfStream();
							stream["Filter"] = new PdfName("FlateDecode");
							stream.DecodedData = mergedData;
							// Length1 is set to the size of the decoded program, not of any
							// compressed form.
							stream["Length1"] = new PdfNumber(mergedData.Length);
							document.AddObject(stream);
							for (int i = 0; i < fonts.Length; i++)
							{
								this.AddMapping(fonts[i].FontFile, stream);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gathers what is needed to judge and merge one Type0 font: the stripped base name, a
		/// metrics key, the FontFile2 stream and the parsed program. IsValid becomes true only if
		/// the constructor passes every check.
		/// </summary>
		private class CidFontInfo
		{
			public bool IsValid
			{
				get
				{
					return this.isValid;
				}
			}

			public string BaseFontName
			{
				get
				{
					return this.baseFontName;
				}
			}

			public string DescriptorMetrics
			{
				get
				{
					return this.descriptorMetrics;
				}
			}

			public PdfDictionary FontDictionary
			{
				get
				{
					return this.fontDictionary;
				}
			}

			public PdfStream FontFile
			{
				get
				{
					return this.fontFile;
				}
			}

			public CidFontInfo(PdfDictionary fontDictionary)
			{
				this.fontDictionary = fontDictionary;
				string text = fontDictionary.GetString("BaseFont");
				if (text == null)
				{
					return;
				}
				// Drops a subset tag ending in '+', so a name like XYZ+Sans becomes Sans and
				// subsets of the same face compare equal.
				int plus = text.IndexOf("+");
				if (plus >= 0)
				{
					text = text.Substring(plus + 1);
				}
				this.baseFontName = text;
				PdfArray descendantFonts = fontDictionary.GetDictionary<PdfArray>("DescendantFonts", false);
				// Only fonts with exactly one descendant, given as a reference that resolves to a
				// dictionary, are considered.
				if (descendantFonts == null || descendantFonts.Count != 1)
				{
					return;
				}
				PdfReference reference = descendantFonts[0] as PdfReference;
				if (reference == null)
				{
					return;
				}
				this.cidFont = (reference.Resolved as PdfDictionary);
				if (this.cidFont == null)
				{
					return;
				}
				this.toUnicode = fontDictionary.GetDictionary<PdfStream>("ToUnicode", false);
				if (this.toUnicode == null)
				{
					return;
				}
				if (this.cidFont.SubtypeName != "CIDFontType2")
				{
					return;
				}
				PdfDictionary systemInfo = this.cidFont.GetDictionary<PdfDictionary>("CIDSystemInfo");
				if (systemInfo == null)
				{
					return;
				}
				// Requires the Adobe-Identity-0 character collection; a missing Supplement reads
				// as -1 and fails.
				if (systemInfo.GetString("Ordering") != "Identity" || systemInfo.GetString("Registry") != "Adobe" || systemInfo.GetInt("Supplement", -1) != 0)
				{
					return;
				}
				this.widths = this.cidFont.GetDictionary<PdfArray>("W", false);
				this.LoadCidToGidMap();
				this.fontDescriptor = this.cidFont.GetDictionary<PdfDictionary>("FontDescriptor", false);
				if (this.fontDescriptor == null)
				{
					return;
				}
				this.descriptorMetrics = Type0FontMerger.CidFontInfo.GetDescriptorMetrics(this.fontDescriptor);
				this.fontFile = this.fontDescriptor.GetDictionary<PdfStream>("FontFile2", false);
				if (this.fontFile == null)
				{
					return;
				}
				PdfArray bbox = this.fontDescriptor.GetDictionary<PdfArray>("FontBBox", false);
				if (bbox == null || bbox.Count != 4)
				{
					return;
				}
				this.fontBBox = bbox.ToFloatArray();
				// The program must parse with TrueType outlines: a CFF table rejects it, and loca
				// and maxp must both be present.
				try
				{
					this.openTypeFont = new OpenTypeFont(this.fontFile);
					if (this.openTypeFont.Cff != null)
					{
						return;
					}
					if (this.openTypeFont.Loca == null)
					{
						return;
					}
					if (this.openTypeFont.Maxp == null)
					{
						return;
					}
				}
				catch
				{
					if (Type0FontMerger.ThrowOnFontError)
					{
						throw;
					}
					return;
				}
				this.isValid = true;
			}

			/// <summary>
			/// Reads the CIDToGIDMap stream as consecutive big-endian 16-bit glyph ids, where the
			/// entry at position n gives the glyph for CID n. For bytes 00 05 00 07 the map is 0 to
			/// 5 and 1 to 7. A missing entry, a non-stream value or an empty stream leaves the map
			/// null.
			/// </summary>
			private void LoadCidToGidMap()
			{
				PdfObject2 map = this.cidFont.GetDictionary<PdfObject2>("CIDToGIDMap", false);
				if (map == null)
				{
					return;
				}
				map = map.Resolved;
				PdfStream stream = map as PdfStream;
				if (stream == null)
				{
					return;
				}
				byte[] data = stream.DecodedData;
				MemoryStream input = new MemoryStream(data);
				BigEndianReader reader = new BigEndianReader(input);
				int cid = 0;
				while (!reader.AtEnd)
				{
					if (this.cidToGidMap == null)
					{
						this.cidToGidMap = new Dictionary<int, int>();
					}
					ushort gid = reader.ReadUShort();
					this.cidToGidMap[cid] = gid;
					cid++;
				}
			}

			/// <summary>
			/// Returns the merged program bytes, or null if any step fails. The table merges run in
			/// order on the shared program array, and any one reporting failure aborts the merge.
			/// The first font's ToUnicode data is then combined with each of the others through
			/// FontTableBuilder, and any exception there also yields null.
			/// </summary>
			public static byte[] MergeFonts(Type0FontMerger.CidFontInfo[] fonts)
			{
				OpenTypeFont[] programs = new OpenTypeFont[fonts.Length];
				for (int i = 0; i < fonts.Length; i++)
				{
					programs[i] = fonts[i].openTypeFont;
					if (!programs[i].IsValid)
					{
						return null;
					}
				}
				MaxpTable.ShareMaxpTable(programs);
				if (!HheaTable.UnifyHorizontalMetrics(programs))
				{
					return null;
				}
				if (!HmtxTable.MergeFonts(programs))
				{
					return null;
				}
				if (!CmapTable.TryMerge(programs))
				{
					return null;
				}
				FontTableBuilder merged = null;
				try
				{
					merged = new FontTableBuilder(fonts[0].toUnicode.DecodedData);
					for (int i = 1; i < fonts.Length; i++)
					{
						FontTableBuilder other = new FontTableBuilder(fonts[i].toUnicode.DecodedData);
						FontTableBuilder.Merge(merged, other);
					}
				}
				catch
				{
					return null;
				}
				byte[] result = merged.ToCMap();
				// Picks the program with the most glyphs as the base for the new font. The strict
				// comparison keeps the earliest on ties, so glyph counts 10, 30, 30 choose index
				// 1.
				int largest = 0;
				int maxGlyphs = programs[0].Maxp.NumGlyphs;
				for (int i = 1; i < programs.Length; i++)
				{
					if (programs[i].Maxp.NumGlyphs > maxGlyphs)
					{
						maxGlyphs = programs[i].Maxp.NumGlyphs;
						largest = i;
					}
				}
				byte[] data;
				try
				{
					OpenTypeFont font = new OpenTypeFont(programs, largest);
					data = font.Data;
				}
				catch
				{
					return null;
				}
				return data;
			}

			private static bool AreEqual<T>(T first, T second, Type0FontMerger.CidFontInfo.EqualityPredicate<T> predicate) where T : class
			{
				return first == second || (first != null && second != null && predicate(first, second));
			}

			/// <summary>
			/// Compares two tables by content, byte for byte. Two null tables, or two null Data
			/// arrays, count as equal.
			/// </summary>
			private static bool AreEqual(FontTable first, FontTable second)
			{
				return Type0FontMerger.CidFontInfo.AreEqual<FontTable>(first, second, (FontTable x, FontTable y) =>
					Type0FontMerger.CidFontInfo.AreEqual<byte[]>(x.Data, y.Data, (byte[] left, byte[] right) =>
					{
						if (left.Length != right.Length)
						{
							return false;
						}
						for (int i = 0; i < left.Length; i++)
						{
							if (left[i] != right[i])
							{
								return false;
							}
						}
						return true;
					}));
			}

			/// <summary>
			/// Builds a key from descriptor values in a fixed order, each written as |n, where n is
			/// the value times 100 truncated to an integer and 0 when absent, followed by FontBBox
			/// in brackets. Ascent 905.5 contributes |90550. Two fonts group together only if every
			/// value matches at this precision.
			/// </summary>
			private static string GetDescriptorMetrics(PdfDictionary descriptor)
			{
				StringBuilder stringBuilder = new StringBuilder();
				Type0FontMerger.CidFontInfo.AppendNumber(stringBuilder, descriptor, "Ascent");
				Type0FontMerger.CidFontInfo.AppendNumber(stringBuilder, descriptor, "CapHeight");
				Type0FontMerger.CidFontInfo.AppendNumber(stringBuilder, descriptor, "Descent");
				Type0FontMerger.CidFontInfo.AppendNumber(stringBuilder, descriptor, "Flags");
				Type0FontMerger.CidFontInfo.AppendNumber(stringBuilder, descriptor, "ItalicAngle");
				Type0FontMerger.CidFontInfo.AppendNumber(stringBuilder, descriptor, "StemV");
				Type0FontMerger.CidFontInfo.AppendNumber(stringBuilder, descriptor, "XHeight");
				Type0FontMerger.CidFontInfo.AppendNumberArray(stringBuilder, descriptor, "FontBBox");
				return stringBuilder.ToString();
			}

			private static void AppendNumber(StringBuilder builder, PdfNumber number)
			{
				int num = 0;
				if (number != null)
				{
					num = (int)(number.FloatValue * 100f);
				}
				// The invariant culture keeps the key independent of the current thread's culture.
				builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "|{0}", new object[]
				{
					num
				});
			}

			private static void AppendNumber(StringBuilder builder, PdfDictionary dictionary, string key)
			{
				PdfNumber number = dictionary.GetDictionary<PdfNumber>(key, false);
				Type0FontMerger.CidFontInfo.AppendNumber(builder, number);
			}

			private static void AppendNumberArray(StringBuilder builder, PdfDictionary dictionary, string key)
			{
				// A missing array still writes [] so keys keep the same shape; non-number entries
				// count as 0.
				PdfArray array = dictionary.GetDictionary<PdfArray>(key, false);
				builder.Append("[");
				if (array != null)
				{
					for (int i = 0; i < array.Count; i++)
					{
						PdfNumber number = array[i] as PdfNumber;
						Type0FontMerger.CidFontInfo.AppendNumber(builder, number);
					}
				}
				builder.Append("]");
			}

			private bool isValid;

			private string baseFontName = string.Empty;

			private string descriptorMetrics = string.Empty;

			private PdfDictionary fontDictionary;

			private PdfDictionary cidFont;

			private PdfStream toUnicode;

			private PdfDictionary fontDescriptor;

			private PdfArray widths;

			private Dictionary<int, int> cidToGidMap;

			private PdfStream fontFile;

			private float[] fontBBox;

			private OpenTypeFont openTypeFont;

			private delegate bool EqualityPredicate<T>(T x, T y);
		}
	}
}
