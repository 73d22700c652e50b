/*
 * Base for typed views over a VALVAFEN dictionary, built only through Create, which knows
 * PageInfoData and ContainerState, and exposing an integer Flags entry read and written as
 * LoadOptions.
 */
using System;

namespace Pdf.Internal
{
	internal abstract class PrivateDataBase
	{
		public PdfDictionary Dictionary
		{
			get
			{
				return this.dictionary;
			}
		}

		public bool IsNew
		{
			get
			{
				return this.isNew;
			}
		}

		public static PrivateDataBase Create<T>(PdfDictionary dictionary, bool isNew) where T : PrivateDataBase
		{
			if (typeof(T) == typeof(PageInfoData))
			{
				return new PageInfoData(dictionary, isNew);
			}
			if (typeof(T) == typeof(ContainerState))
			{
				return new ContainerState(dictionary, isNew);
			}
			return null;
		}

		public LoadOptions Flags
		{
			get
			{
				// A missing Flags entry reads as 0, but a newly created dictionary still reports
				// Cache.
				LoadOptions flags = (LoadOptions)this.Dictionary.GetInt("Flags", 0);
				if (this.IsNew)
				{
					flags |= LoadOptions.Cache;
				}
				return flags;
			}
			set
			{
				// Every stored Flags value includes Cache, so SetFlag(Cache, false) leaves it set.
				value |= LoadOptions.Cache;
				this.Dictionary["Flags"] = new PdfNumber((int)value);
			}
		}

		/// <summary>
		/// Read-modify-write through Flags, so each call rewrites the whole Flags entry.
		/// </summary>
		protected void SetFlag(LoadOptions flag, bool set)
		{
			if (set)
			{
				this.Flags |= flag;
				return;
			}
			this.Flags = (this.Flags & ~flag);
		}

		protected PrivateDataBase(PdfDictionary dictionary, bool isNew)
		{
			this.dictionary = dictionary;
			this.isNew = isNew;
		}

		private bool isNew;

		private PdfDictionary dictionary;
	}
}
