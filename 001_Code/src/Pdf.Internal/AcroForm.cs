/*
 * Builds one root field over a form dictionary's fields and writes them back. The constructor
 * takes the top-level entries of the Fields array, then adds each page widget that is not already
 * listed and has no Parent, and creates a field under the root for each. RootFields exposes the
 * root's children, which UpdateTree and WriteFields walk. WriteFields clears XFA and replaces
 * Fields with references to those root fields.
 */
using System;
using System.Collections.Generic;
using VELTELIX.Pdf;

namespace Pdf.Internal
{
	/// <summary>
	/// AcroForm form field.
	/// </summary>
	public class FormFieldStub : PdfField
	{
		internal FormFieldStub(FormField ev, PdfDictionary pdfObject)
			: base(ev, TokenKind.Punctuation, pdfObject)
		{
		}

		internal FormFieldStub(FormField ev)
			: base(TokenKind.Punctuation)
		{
		}
	}

	/// <summary>
	/// Represents a PDF AcroForm form.
	/// </summary>
	internal class AcroForm : PdfObject
	{
		FormDocument m_form;
		PdfField m_field;
		FormField m_rootFormField;
		bool m_disposedXfa;
		internal AcroForm(FormDocument form, PdfDictionary pdfObject)
			: base(pdfObject, null)
		{
			m_form = form;
			//
			PdfArray fieldsArray = GetRawDictionary().GetDictionary<PdfArray>("Fields", false);
			List<PdfObject2> fields = new List<PdfObject2>();
			//
			ObjectSet<PdfObject2> fieldsSource = new ObjectSet<PdfObject2>();
			// With no Fields array, only widgets found on the pages become fields.
			if (fieldsArray != null)
			{
				foreach (PdfObject2 item in fieldsArray)
				{
					PdfObject2 field = item.Resolved;
					// Entries that do not resolve are skipped.
					if (field == null)
					{
						continue;
					}
					fieldsSource.Add(field);
					fields.Add(field);
				}
			}

			// Add the fields in the pages.
			foreach (PdfPage page in form.Pages)
			{
				foreach (PdfAnnotation annot in page.GetAnnotations())
				{
					if (annot.Kind != ContentKind.Widget)
					{
						// Not a widget
						continue;
					}
					PdfDictionary newField = annot.GetRawDictionary();
					// Check if added already at the top-level field list.
					if (fieldsSource.Contains(newField))
					{
						continue;
					}
					// parent
					PdfObject2 parentField = newField.GetDictionary<PdfObject2>("Parent", false);
					// Widgets with a Parent are skipped, so only parentless widgets become root
					// fields.
					if (parentField != null)
					{
						continue;
					}
					fieldsSource.Add(newField);
					fields.Add(newField);
				}
			}

			m_rootFormField = new FormField(null, this, pdfObject);
			m_field = PdfField.CreateField(form, m_rootFormField);
			foreach (PdfObject2 obj in fields)
			{
				// This reuses the parameter, and non-dictionary entries are skipped.
				pdfObject = obj.Resolved as PdfDictionary;
				if (pdfObject == null)
				{
					continue;
				}
				PdfField field = PdfField.CreateField(form, m_field, pdfObject);
				m_field.Children.Add(field);
			}

			//
			// XFA
			//
			if (GetRawDictionary().GetDictionary<PdfObject2>("XFA", false) != null)
			{
				// This check runs after the tree is built, so any XFA entry still aborts
				// construction.
				throw new NotSupportedException("XFA form is not supported.");
			}
		}

		/// <summary>
		/// The fields.
		/// </summary>
		public PdfFieldCollection RootFields
		{
			get
			{
				return m_field.Children;
			}
		}

		/// <summary>
		/// The document.
		/// </summary>
		public override PdfDocument Document
		{
			get
			{
				return m_form.Document;
			}
		}

		internal bool IsFlattened()
		{
			return m_disposedXfa;
		}

		internal void UpdateTree()
		{
			foreach (PdfField field in RootFields)
			{
				field.UpdateTree();
			}
		}

		internal override void WriteFields()
		{
			// The flag stays true only when there are no root fields, because each loop pass
			// resets it to false; IsFlattened returns it.
			m_disposedXfa = true;
			GetRawDictionary()["XFA"] = null;
			// We add are fields to the root only
			// since we have reconstructed the fields hierarchy.
			PdfArray array = new PdfArray();
			foreach (PdfField ff in this.RootFields)
			{
				ff.WriteFields();
				array.Add(new PdfReference(ff.GetRawDictionary()));
				m_disposedXfa = false;
			}
			GetRawDictionary()["Fields"] = array;
		}
	}
}
