/*
 * Draws a form XObject from inside a content tree. The target is held either as a resolved
 * PdfFormXObject or as a pending object key, which the XObject getter looks up once in the owning
 * document's object manager. BuildContent must run before WriteChildren. It builds the form,
 * registers it in the resource scope and keeps the resource name that WriteChildren emits as a
 * draw operator. A nested type converter offers the document's form XObjects as a fixed pick list.
 */
using System;
using System.Collections.Generic;
using VELTELIX.Pdf;
using VELTELIX.Pdf.Contents;

namespace Pdf.Internal
{
	/// <summary>
	/// This content plots an XObject.
	/// </summary>
	public class PdfXObjectContent : VELTELIX.Pdf.Contents.PdfContent
	{
		/// <summary>
		/// Pending reference set by the internal constructor; the getter or a change through the
		/// setter clears it, so the lookup is attempted at most once.
		/// </summary>
		private PdfObjectKey key;
		private PdfFormXObject xObject;
		/// <summary>
		/// Name under which BuildContent registered the form; while it is null, WriteChildren
		/// writes nothing.
		/// </summary>
		private string resourceName;
		/// <summary>
		/// Creates a PdfXObjectContent object.
		/// </summary>
		public PdfXObjectContent()
		{
		}

		internal PdfXObjectContent(PdfObjectKey key)
		{
			this.key=key;
		}

		/// <summary>
		/// Gets or sets the PdfXObject which this content references.
		/// </summary>
		[System.ComponentModel.TypeConverterAttribute(typeof(PdfXObjectContent.XObjectConverter))]
		public PdfFormXObject XObject
		{
			get
			{
                // The key is resolved lazily because the document is reachable only once this
                // content is attached.
                if (key != null)
                {
                    PdfDocument document = this.Document;
                    if (document != null) xObject = document.GetObjectManager().FormXObjects[key];
                    key = null;
                }
                return xObject;
			}
			set
			{
				// A pending key counts as a change, so assigning the already-held object still
				// drops the deferred lookup.
				if(xObject!=value || key!=null)
				{
					if(value!=null)
					{
                        PdfDocument document = value.Document;
                        // Only forms already attached to a document are accepted; null is allowed
                        // and clears the reference.
                        if (document == null) throw new Exception("The XObject must be added into the document first.");
					}
					key = null;
					xObject = value;
				}
			}
		}

		protected override bool HasNoOwnState()
		{
			return base.HasNoOwnState() && this.key==null && this.xObject==null;
		}

		internal override void BuildContent()
        {
            // The form is built first, then checked against this content's document, then
            // registered. The returned name, such as XOBJ0 or a name the object already had, is
            // reused by WriteChildren.
            if(this.XObject != null)
            {
				this.XObject.BuildContent();
                if(this.XObject.Document != this.Document) throw new Exception("The PdfXObjectContent object and the PdfXObject must belong to the same document.");
				this.resourceName=GetResourceScope().GetOrAddResourceName(ProcessStatus.XObject, (PdfObject2)this.XObject.ToPdfObject());
			}
			base.BuildContent();
		}

		internal override void WriteChildren(ObjectWriter writer)
        {
            if(this.resourceName != null) writer.Write(new PdfOperator.DrawXObjectOperator(this.resourceName));
        }

		internal override void DrawChildren(RenderContext context)
        {
            if(this.XObject!=null)
            {
				this.xObject.GetRootContent().Draw(context);
			}
		}

		internal class XObjectConverter : System.ComponentModel.TypeConverter
		{
			public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
			{
				return true;
			}

			public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
			{
				return true;
			}

			/// <summary>
			/// Lists the document's form XObjects except the container holding this content, so a
			/// form cannot be picked to draw itself.
			/// </summary>
			public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
			{
				PdfXObjectContent content = (PdfXObjectContent)context.Instance;
                List<PdfFormXObject> list = new List<PdfFormXObject>();
                list.AddRange(content.Container.Document.GetObjectManager().FormXObjects);

				PdfContentContainer container=content.Container;
				if(container is PdfFormXObject) list.Remove((PdfFormXObject)container);

				return new System.ComponentModel.TypeConverter.StandardValuesCollection(list);
			}

			/// <summary>
			/// String conversion is declared as supported, but the work itself is left to the base
			/// converter.
			/// </summary>
			public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
			{
				if(destinationType==typeof(string))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}

			public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
			{
				if(sourceType==typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				return base.ConvertFrom(context, culture, value);
			}
		}
	}
}
