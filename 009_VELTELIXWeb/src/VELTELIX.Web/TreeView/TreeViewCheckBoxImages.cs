using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
namespace VELTELIX.Web {
	/// <span class="toc-title">TreeViewCheckBoxImages Class</span>
	/// <summary>Define custom images for the check boxes shown on tree view.</summary>
	[TypeConverter(typeof(TreeViewCheckBoxImages.CheckBoxImagesTypeConverter))]
	public class TreeViewCheckBoxImages {
		TreeView treeView = null;
		bool visible = false;
		bool dirty = false;
		string uncheckedUrl = null;
		string checkedUrl = null;
		string indeterminateUrl = null;
		string disabledUncheckedUrl = null;
		string disabledCheckedUrl = null;
		string disabledIndeterminateUrl = null;
		int margin = 0;
		int width = Int32.MinValue;
		int height = Int32.MinValue;
		internal TreeViewCheckBoxImages(TreeView treeView) {
			this.treeView = treeView;
		}
		public TreeViewCheckBoxImages() {
		}
		/// <div class="short-desc">If true, check boxes are shown on the tree view.</div>
		/// <defaultValue>false</defaultValue>
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Visible {    
			get {
				if(treeView != null) {
					return treeView.ShowCheckBoxes;
				}
				return visible;
			}
			set {
				if(treeView != null) {
					treeView.ShowCheckBoxes = value;
				}
				visible = value;
			}
		}
		/// <exclude/>
		internal void MarkDirty() {
			dirty = true;
		}		
		/// <div class="short-desc">Specify the width of the checkbox images.</div>
		/// <defaultValue>-2147483648</defaultValue>
		[TypeConverter(typeof(App.Internal.PixelValueConverter))]
		[DefaultValue(Int32.MinValue)]
		[NotifyParentProperty(true)]
		public int Width {    
			get {
				if(treeView != null) {
					return treeView.CheckBoxSpacing;
				}
				return width;
			}
			set {
				if(treeView != null) {
					treeView.CheckBoxSpacing = value;
				}
				width = value;
			}
		}		
		/// <div class="short-desc">Specify the height of the checkbox images.</div>
		/// <defaultValue>-2147483648</defaultValue>
		[TypeConverter(typeof(App.Internal.PixelValueConverter))]
		[DefaultValue(Int32.MinValue)]
		[NotifyParentProperty(true)]
		public int Height {    
			get {
				if(treeView != null) {
					return treeView.ButtonSpacing;
				}
				return height;
			}
			set {
				if(treeView != null) {
					treeView.ButtonSpacing = value;
				}
				height = value;
			}
		}		
		/// <div class="short-desc">URL of the image that represents the unchecked state.</div>
		/// <defaultValue>null</defaultValue>
		[NotifyParentProperty(true)]
		[Editor(typeof(App.Internal.ImagePreviewEditor), typeof(UITypeEditor))]
		[DefaultValue(null)]
		public string UncheckedUrl {    
			get {
				if(treeView != null) {
					return treeView.GetCheckBoxImageUrl((int)ImageIndex.UncheckedImage);
				}
				return uncheckedUrl;
			}
			set {
				if(treeView != null) {
					treeView.SetCheckBoxImageUrl((int)ImageIndex.UncheckedImage, value);
				}
				uncheckedUrl = value;
			}
		}		
		/// <div class="short-desc">URL of the image that represents the checked state.</div>
		/// <defaultValue>null</defaultValue>
		[NotifyParentProperty(true)]
		[Editor(typeof(App.Internal.ImagePreviewEditor), typeof(UITypeEditor))]
		[DefaultValue(null)]
		public string CheckedUrl {    
			get {
				if(treeView != null) {
					return treeView.GetCheckBoxImageUrl((int)ImageIndex.CheckedImage);
				}
				return checkedUrl;
			}
			set {
				if(treeView != null) {
					treeView.SetCheckBoxImageUrl((int)ImageIndex.CheckedImage, value);
				}
				checkedUrl = value;
			}
		}		
		/// <div class="short-desc">URL of the image that represents the indeterminate state.</div>
		/// <defaultValue>null</defaultValue>
		[NotifyParentProperty(true)]
		[Editor(typeof(App.Internal.ImagePreviewEditor), typeof(UITypeEditor))]
		[DefaultValue(null)]
		public string IndeterminateUrl {    
			get {
				if(treeView != null) {
					return treeView.GetCheckBoxImageUrl((int)ImageIndex.IndeterminateImage);
				}
				return indeterminateUrl;
			}
			set {
				if(treeView != null) {
					treeView.SetCheckBoxImageUrl((int)ImageIndex.IndeterminateImage, value);
				}
				indeterminateUrl = value;
			}
		}		
		/// <div class="short-desc">URL of the image that represents the disabled unchecked state.</div>
		/// <defaultValue>null</defaultValue>
		[NotifyParentProperty(true)]
		[Editor(typeof(App.Internal.ImagePreviewEditor), typeof(UITypeEditor))]
		[DefaultValue(null)]
		public string DisabledUncheckedUrl {    
			get {
				if(treeView != null) {
					return treeView.GetCheckBoxImageUrl((int)ImageIndex.DisabledUncheckedImage);
				}
				return disabledUncheckedUrl;
			}
			set {
				if(treeView != null) {
					treeView.SetCheckBoxImageUrl((int)ImageIndex.DisabledUncheckedImage, value);
				}
				disabledUncheckedUrl = value;
			}
		}		
		/// <div class="short-desc">URL of the image that represents the disabled checked state.</div>
		/// <defaultValue>null</defaultValue>
		[NotifyParentProperty(true)]
		[Editor(typeof(App.Internal.ImagePreviewEditor), typeof(UITypeEditor))]
		[DefaultValue(null)]
		public string DisabledCheckedUrl {    
			get {
				if(treeView != null) {
					return treeView.GetCheckBoxImageUrl((int)ImageIndex.DisabledCheckedImage);
				}
				return disabledCheckedUrl;
			}
			set {
				if(treeView != null) {
					treeView.SetCheckBoxImageUrl((int)ImageIndex.DisabledCheckedImage, value);
				}
				disabledCheckedUrl = value;
			}
		}		
		/// <div class="short-desc">URL of the image that represents the disabled indeterminate state.</div>
		/// <defaultValue>null</defaultValue>
		[NotifyParentProperty(true)]
		[Editor(typeof(App.Internal.ImagePreviewEditor), typeof(UITypeEditor))]
		[DefaultValue(null)]
		public string DisabledIndeterminateUrl {    
			get {
				if(treeView != null) {
					return treeView.GetCheckBoxImageUrl((int)ImageIndex.DisabledIndeterminateImage);
				}
				return disabledIndeterminateUrl;
			}
			set {
				if(treeView != null) {
					treeView.SetCheckBoxImageUrl((int)ImageIndex.DisabledIndeterminateImage, value);
				}
				disabledIndeterminateUrl = value;
			}
		}		
		/// <defaultValue>0</defaultValue>
		[NotifyParentProperty(true)]
		[DefaultValue(0)]
		public int Margin {    
			get {
				if(treeView != null) {
					return treeView.ExpandDepth;
				}
				return margin;
			}
			set {
				if(treeView != null) {
					treeView.ExpandDepth = value;
				}
				margin = value;
			}
		}		
		internal string[] GetImageUrls() {
			if(!Visible && !dirty) return null;
			bool hasValue = false;
			string[] urls = new string[6];
			string[] defaults = App.Internal.DesignerServices.CheckBoxImages.enpp();
			App.Internal.IStyledRenderer renderer = (App.Internal.IStyledRenderer) treeView.GetState();
			for(int j=0;j<urls.Length;j++) {
				urls[j] = treeView.GetCheckBoxImageUrl(j);
				if(!App.Internal.StringHelpers.IsNonEmpty(urls[j]) && j<defaults.Length) urls[j] = defaults[j];					
				if(App.Internal.StringHelpers.IsNonEmpty(urls[j])) {
					urls[j] = renderer.GetStyleName(urls[j]);
					hasValue = true;
				}				
			}
			if(!hasValue) urls = null;
			return urls;
		}
		internal void CopyFrom(TreeViewCheckBoxImages source) {
			UncheckedUrl = source.UncheckedUrl;
			CheckedUrl = source.CheckedUrl;
			IndeterminateUrl = source.IndeterminateUrl;
			DisabledUncheckedUrl = source.DisabledUncheckedUrl;
			DisabledCheckedUrl = source.DisabledCheckedUrl;
			DisabledIndeterminateUrl = source.DisabledIndeterminateUrl;
			Width = source.Width;
			Height = source.Height;
			Margin = source.Margin;
			Visible = source.Visible;
		}		
		public override string ToString() {
			if(Visible) return "Visible";
			return "Not Visible";
		}
		private enum ImageIndex { 
			UncheckedImage = 0,
			CheckedImage = 1,
			IndeterminateImage = 2,
			DisabledUncheckedImage = 3,
			DisabledCheckedImage = 4,
			DisabledIndeterminateImage = 5,
			Count = 6,
		}
		internal class CheckBoxImagesTypeConverter : App.Internal.BorderImagesConverter {
			public CheckBoxImagesTypeConverter() : base(null, "UncheckedUrl|CheckedUrl|IndeterminateUrl|DisabledUncheckedUrl|DisabledCheckedUrl|DisabledIndeterminateUrl|Margin|Width|Height|Visible|") {				
			}			
		}
		internal class CheckBoxVisibilityConverter : App.Internal.DropDownListEditor {
			protected override void PopulateItems(App.Internal.TypeEditContext context, ArrayList items) {
				items.Add("Not Visible");
				items.Add("Visible");
			}
			protected override object ResolveSelectedValue(App.Internal.TypeEditContext context, App.Internal.DropDownListEditor.ListItem item, object value) {
				if(context != null && context.Instance is TreeView) {
					TreeView c = (TreeView) context.Instance;
					c.CheckBoxImages.Visible = item.Text == "Visible";
					context.TypeContext.OnComponentChanged();
				}
				return value;			
			}
		}		
	}		
	#region TreeLookNodeCollection	
	/// <div class="short-desc">Collection of tree node looks used by the tree view.</div>
	/// <seealso cref="TreeNode">For the definition of tree nodes.</seealso>
	public class TreeLookNodeCollection : LookItemCollection {
		internal TreeLookNodeCollection(TreeView treeView) : base(treeView) {
		}
		protected override NavigationItem CreateItem() {
			return new TreeNode();
		}
		protected override bool IsItemAllowed(string name) {
			return name != "_Separator";
		}
		#region Properties
		/// <div class="short-desc">Access to the default node look.</div>
		/// <seealso cref="TreeNode">For more information about tree nodes.</seealso>
		public TreeNode Default {    
			get {
				return (TreeNode) DefaultItem;
			}
		}		
		/// <div class="short-desc">Access to the node look that serves as the top group.</div>
		/// <seealso cref="TreeNode">For more information about tree nodes.</seealso>
		public TreeNode TopGroup {    
			get {
				return (TreeNode) TopGroupItem;
			}
		}		
		/// <div class="short-desc">Access to the node look used for top-level nodes.</div>
		/// <seealso cref="TreeNode">For more information about tree nodes.</seealso>
		public TreeNode TopLevelItem {    
			get {
				return (TreeNode) TopLevelItem2;
			}
		}		
		/// <div class="short-desc">Get or set a node look in the collection by index.</div>
		/// <seealso cref="TreeNode">For more information about tree nodes.</seealso>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TreeNode this[int index] {    
			get {
				return (TreeNode) _GetAt(index);
			}
			set {
				_SetAt(index, value);
			}
		}		
		#endregion Properties
	}
	#endregion
}
