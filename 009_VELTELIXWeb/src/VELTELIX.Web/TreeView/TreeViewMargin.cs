/*
 * Presents TreeView settings as a nested margin object for the designer. It keeps only a reference
 * to the tree and forwards each property to a tree property, for example Width to ItemHeight and
 * the two image sizes to ScrollTop and ScrollLeft.
 */
namespace VELTELIX.Web {
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Web.UI;
using App.Internal;

/// <include file='../doc.xml' path='docs/doc[@for="TreeViewMargin"]/*' />
[System.ComponentModel.TypeConverterAttribute(typeof(App.Internal.BorderImagesConverter))]
public class TreeViewMargin : IComponentProvider{
	/// <summary>
	/// The wrapped tree, also handed out as the component by CreateComponent.
	/// </summary>
	private TreeView m_Tree;

	internal TreeViewMargin(TreeView tree ){
		m_Tree = tree;
		return;
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewMargin.Visible"]/*' />
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.NotifyParentProperty(true)]
	public bool Visible{
		get{
			return m_Tree.ShowRootLines;
		}
		set{
			m_Tree.ShowRootLines = value;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewMargin.Width"]/*' />
	[System.ComponentModel.DefaultValue(32)]
	[System.ComponentModel.NotifyParentProperty(true)]
	public int Width{
		get{
			return m_Tree.ItemHeight;
		}
		set{
			m_Tree.ItemHeight = value;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewMargin.BackgroundImageUrl"]/*' />
	[System.ComponentModel.Editor(typeof(App.Internal.ImagePreviewEditor),typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.NotifyParentProperty(true)]
	public string BackgroundImageUrl{
		get{
			// Read from the top group's style; unlike the setter, the getter does not look at
			// BackgroundImageStyle.
			return m_Tree.TopGroup.Style.BackgroundImage;
		}
		set{
			m_Tree.TopGroup.Style.BackgroundImage = value;
			// Every assignment also forces the top group's image style to SideBar, even for an
			// empty or null URL, and nothing here restores the earlier style.
			m_Tree.TopGroup.Style.BackgroundImageStyle = VELTELIX.Web.BackgroundImageStyle.SideBar;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewMargin.ImageHeight"]/*' />
	[System.ComponentModel.DefaultValue(Int32.MinValue)]
	[System.ComponentModel.TypeConverterAttribute(typeof(App.Internal.PixelValueConverter))]
	[System.ComponentModel.NotifyParentProperty(true)]
	public int ImageHeight{
		get{
			return m_Tree.ScrollTop;
		}
		set{
			m_Tree.ScrollTop = value;
		}
	}

	/// <include file='../doc.xml' path='docs/doc[@for="TreeViewMargin.ImageWidth"]/*' />
	[System.ComponentModel.DefaultValue(Int32.MinValue)]
	[System.ComponentModel.TypeConverterAttribute(typeof(App.Internal.PixelValueConverter))]
	[System.ComponentModel.NotifyParentProperty(true)]
	public int ImageWidth{
		get{
			return m_Tree.ScrollLeft;
		}
		set{
			m_Tree.ScrollLeft = value;
		}
	}

	System.ComponentModel.IComponent IComponentProvider.CreateComponent(){
		// Hands back the existing tree rather than building a new component, so callers work on
		// the live control.
		return m_Tree;
	}
}
}
