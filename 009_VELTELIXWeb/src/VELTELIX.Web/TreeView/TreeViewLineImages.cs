/*
 * Exposes a TreeView's line-image settings as a nested object that can be edited in the designer.
 * It holds no state of its own: each property reads and writes a property of the owning tree, so a
 * change made here shows on the tree at once. ImageUrls sizes the stored URL list to the default
 * list for the current PlusMinusOnly value. ResolveImageUrls then fills empty slots with defaults
 * and resolves each entry through the tree's state object. The nested converter lets the URL array
 * be edited and persisted as one string.
 */
namespace VELTELIX.Web {
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;
using System.Web.UI;
using App.Internal;

/// <include file='../doc.xml' path='docs/doc[@for="TreeViewLineImages"]/*' />
[System.ComponentModel.TypeConverterAttribute(typeof(App.Internal.BorderImagesConverter))]
public class TreeViewLineImages{
	/// <summary>
	/// The owning tree and the only field, so every copy made by Clone shares it.
	/// </summary>
	private TreeView m_Tree;

	internal TreeViewLineImages( TreeView tree ){
		m_Tree = tree;
	    return;
	}

	internal TreeView OwnerView {
		get{
			return m_Tree;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewLineImages.Visible"]/*' />
	[System.ComponentModel.DefaultValue(true)]
	[System.ComponentModel.NotifyParentProperty(true)]
	public bool Visible{
		get{
			// Stored in the tree's ShowIcons property; ResolveImageUrls returns null while this is
			// false.
			return m_Tree.ShowIcons;
		}
		set{
			m_Tree.ShowIcons = value;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewLineImages.PlusMinusOnly"]/*' />
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.NotifyParentProperty(true)]
	public bool PlusMinusOnly{
		get{
			// Also chooses which default URL list ImageUrls and ResolveImageUrls size and fill
			// against.
			return m_Tree.ShowButtons;
		}
		set{
			m_Tree.ShowButtons = value;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewLineImages.ImageWidth"]/*' />
	[System.ComponentModel.DefaultValue(0)]
	[System.ComponentModel.TypeConverterAttribute(typeof(App.Internal.OffsetConverter))]
	[System.ComponentModel.NotifyParentProperty(true)]
	public int ImageWidth{
		get{
			return m_Tree.ImageSpacing;
		}
		set{
			m_Tree.ImageSpacing = value;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewLineImages.ImageHeight"]/*' />
	[System.ComponentModel.DefaultValue(0)]
	[System.ComponentModel.TypeConverterAttribute(typeof(App.Internal.OffsetConverter))]
	[System.ComponentModel.NotifyParentProperty(true)]
	public int ImageHeight{
		get{
			return m_Tree.TextSpacing;
		}
		set{
			m_Tree.TextSpacing = value;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewLineImages.HideTopLevel"]/*' />
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.NotifyParentProperty(true)]
	public bool HideTopLevel{
		get{
			return m_Tree.IsReadOnly;
		}
		set{
			m_Tree.IsReadOnly = value;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewLineImages.ImageUrls"]/*' />
	[System.ComponentModel.NotifyParentProperty(true)]
	[System.ComponentModel.Editor(typeof(App.Internal.TreeViewLineImagesEditor),typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.TypeConverterAttribute(typeof(TreeViewLineImages.ImageUrlsConverter))]
	public string[] ImageUrls{
		get{
			string[] urls = m_Tree.LineImageUrls;
			string[] reqIcons = DesignerServices.LineImages.ProperUrlForType( this.PlusMinusOnly );
			// A new array is built when the stored list is missing or its length differs from the
			// defaults. For example, 3 stored URLs against 5 defaults give 5 entries with the last
			// two null, and 6 stored give only the first 5.
			if ( urls == null || urls.Length != reqIcons.Length ){
				string[] arr = new string[reqIcons.Length];
				if ( urls != null ){
					for (int i=0;i<arr.Length;i++){
						if ( i < urls.Length )
							arr[i] = urls[i];
					}
				}
				urls = arr;
			}
			return urls;
		}
		set{
			m_Tree.LineImageUrls = value;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewLineImages.ImageFolder"]/*' />
	[System.ComponentModel.NotifyParentProperty(true)]
	[System.ComponentModel.Editor(typeof(App.Internal.TreeViewLineImagesEditor),typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.Description("Specifies a folder containing all images that form line structure with pre-defined file names.")]
	public string ImageFolder{
		get{
			return m_Tree.ReferenceKey;
		}
		set{
			m_Tree.ReferenceKey = value;
		}
	}

	/// <summary>
	/// Returns a new wrapper on the same tree, so both objects read and write the same settings.
	/// </summary>
	internal TreeViewLineImages Clone(){
		return new TreeViewLineImages( m_Tree );
	}

	internal string[] ResolveImageUrls(){
		if ( !this.Visible ){
			return null;
		}
		string folder = this.ImageFolder;
		string[] urls = this.ImageUrls;
		
		string[] defs = DesignerServices.LineImages.ProperUrlForType( this.PlusMinusOnly );
		// GetState must return an IStyledRenderer, otherwise this cast throws InvalidCastException
		// before any URL is resolved.
		IStyledRenderer resolver = (IStyledRenderer)m_Tree.GetState();

		if ( urls != null ){
			for(int i=0;i<urls.Length;i++){
				// An entry that StringHelpers.IsNonEmpty rejects takes the default at the same
				// index, when one exists. Filling comes first so that defaults are also resolved
				// against ImageFolder.
				if ( !StringHelpers.IsNonEmpty( urls[i] ) && i < defs.Length)
					urls[i] = defs[i];
					
				urls[i] = resolver.GetStyleName( urls[i] , folder );
			}
		}
		return urls;
	}

	/// <summary>
	/// Converts between the URL array and a single string with TreeView.SplitValues and
	/// TreeView.JoinValues; any other source or target type goes to the base TypeConverter.
	/// </summary>
	internal class ImageUrlsConverter : TypeConverter{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { 
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			if (destinationType == typeof(string)) {
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context , CultureInfo culture , object value ) {
			if (value is string){
				return TreeView.SplitValues( (string)value , true );
			}
			return base.ConvertFrom(context, culture , value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
			if (destinationType == typeof(string)){
				// A value that is not a string array makes this cast throw.
				return TreeView.JoinValues( (string[])value );
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

}
