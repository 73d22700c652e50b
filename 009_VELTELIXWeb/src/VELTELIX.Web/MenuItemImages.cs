using System.ComponentModel;
using System.Drawing.Design;
using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// Represents a collection of images to display within a menu item and how to display the images within the menu item.
	/// </summary>
	[TypeConverter(typeof(MenuItemImages.MenuItemImagesConverter))]
	[Editor(typeof(MenuItemImages.MenuItemImagesEditor), typeof(UITypeEditor))]
	[RefreshProperties(RefreshProperties.All)]
	public class MenuItemImages : NavigationItemImages
	{
		private PairedStateNode _vs;

		private SerializableStateBag ReadState()
		{
			return _vs.State;
		}
		private SerializableStateBag WriteState()
		{
			return _vs.EnsuredState;
		}

		protected override PairedStateNode GetPart()
		{
			return this._vs;
		}

		private PairedStateNode CreateState()
		{
			return new PairedStateNode(base.GetPart(), 0, 2);
		}

		/// <summary>
		/// Specifies display mode of the images defined in MenuItemImages. 
		/// </summary>
		[Description("Specifies display mode of the images defined in MenuItemImages. ")]
		[NotifyParentProperty(true)]
		[DefaultValue(ImageMode.NotSet)]
		public ImageMode Mode
		{
			get
			{
				return (ImageMode)SerializableStateBag.GetInt(ReadState(), 0, 0);
			}
			set
			{
				WriteState().SetInt(0, (int)value, 0);
			}
		}

		internal override void CopyFrom (NavigationItemImages source)
		{
			base.CopyFrom(source);
			MenuItemImages menuItemImages = source as MenuItemImages;
			if (menuItemImages != null)
			{
				this.Mode = menuItemImages.Mode;
				this.BackgroundRepeat = menuItemImages.BackgroundRepeat;
			}
		}

		internal override bool IsEmptyOrDefault (bool urlOnly)
		{
			if (!base.IsEmptyOrDefault(urlOnly))
			{
				return false;
			}
			if (Mode == ImageMode.NotSet && this.BackgroundRepeat == BackgroundRepeat.NotSet)
			{
				return true;
			}
			return false;
		}

		internal override void MergeFrom (NavigationItemImages source, bool mergeSize)
		{
			MenuItemImages menuItemImages = source as MenuItemImages;
			if (menuItemImages != null)
			{
				MenuItemImages.ImageMode mode = menuItemImages.Mode;
				if (mode == MenuItemImages.ImageMode.ItemBackground || mode == MenuItemImages.ImageMode.TextBackground)
				{
					mergeSize = false;
				}
				base.MergeFrom(source, mergeSize);
				if (mode != MenuItemImages.ImageMode.NotSet)
				{
					this.Mode = mode;
				}
				if (menuItemImages.BackgroundRepeat != BackgroundRepeat.NotSet)
				{
					this.BackgroundRepeat = menuItemImages.BackgroundRepeat;
				}
			}
			else
			{
				base.MergeFrom(source, mergeSize);
			}
		}

		/// <summary>
		/// Initializes a new instance of the MenuItemImages class with the specified 
		/// menu item as the owner.
		/// </summary>
		///<param name="owner">The owner of the MenuItemImages collection.</param>
		internal MenuItemImages(BaseMenuItem owner) : base(owner)
		{
			this._vs = this.CreateState();
		}

		/// <summary>
		/// When Mode property is set to 'background image', this property specifies how the background image is tiled.
		/// </summary>
		[Description("When Mode property is set to 'background image', this property specifies how the background image is tiled.")]
		[NotifyParentProperty(true)]
		[DefaultValue(BackgroundRepeat.NotSet)]
		public BackgroundRepeat BackgroundRepeat
		{
			get
			{
				return (BackgroundRepeat)SerializableStateBag.GetInt(ReadState(), 1, 0);
			}
			set
			{
				WriteState().SetInt(1, (int)value, 0);
			}
		}

		private enum ImageOptions
		{
			None = 0,
			Enabled = 1		}
		internal class MenuItemImagesConverter : NavigationItemImagesConverterBase
		{
			public MenuItemImagesConverter() : base("Url|HoverUrl|ExpandedUrl|SelectedUrl|SelectedHoverUrl|SelectedExpandedUrl|DisabledUrl|Paddings|Width|Height|Mode|BackgroundRepeat")
			{
			}
			protected override NavigationItemImages CreateItem ()
			{
				return new MenuItemImages(null);
			}
		}

		internal class MenuItemImagesEditor : NavigationItemImagesUrlEditorBase
		{
			protected override NavigationItemImages CreateItem ()
			{
				return new MenuItemImages(null);
			}

		}

		/// <summary>
		/// Describes how to display the images of the MenuItemImages. 
		/// </summary>
		public enum ImageMode
		{
			/// <summary>
			/// The image(s) is not set to be specific display mode.
			/// </summary>
			NotSet,
			/// <summary>
			/// The image is displayed in the same manner as ASP.NET images.
			/// </summary>
			ImageOnly,
			/// <summary>
			/// The image is displayed as bakground image of the entire item.
			/// </summary>
			ItemBackground,
			/// <summary>
			/// The image is displayed as background image of text that instantiates with the item.
			/// </summary>
			TextBackground,
		}

	}
}
