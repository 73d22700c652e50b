using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Web.UI.WebControls;
using App.Internal;

#pragma warning disable 1591

namespace VELTELIX.Web
{
	/// <summary>
	/// Specifies group properties that apply to sub groups of MenuItem and NavBarItem.
	/// </summary>
	public abstract class BaseMenuItemGroup : NavigationItemGroup
	{
		private enum PropertyIndex
		{
			LeftIconCellWidthSlot,
			RightIconCellWidthSlot,
			OrientationSlot,
			SideImageSlot,
			Count,
		}

		private SerializableStateBag ReadState()
		{
			return stateNode.State;
		}

		private SerializableStateBag WriteState()
		{
			return stateNode.EnsuredState;
		}

		private PairedStateNode stateNode;
		protected override PairedStateNode GetPart()
		{
			return stateNode;
		}

		private PairedStateNode CreateStateNode()
		{
			return new PairedStateNode(
				base.GetPart(), // Inherit the parent's meta
				(int)PropertyIndex.LeftIconCellWidthSlot, // PropertyStartIndex
				(int)PropertyIndex.Count // PropertyEndIndex
			);
		}

		internal BaseMenuItemGroup(NavigationItem parentItem):base(parentItem)
		{
			stateNode = CreateStateNode();
		}

		/// <summary>
		/// Specifies the orientation for this group.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Specifies the orientation for this group. ")]
		[DefaultValue(Orientation.Auto)]
		public virtual Orientation Orientation
		{
			get { return (Orientation)SerializableStateBag.GetInt(ReadState(), 2, (int)Orientation.Auto); }
			set { WriteState()[2] = (int)value; }
		}
		/// <summary>
		/// Gets or sets the width reserved for left icon cell during runtime if left icon is not specified.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Gets or sets the width reserved for left icon cell during runtime if left icon is not specified. ")]
		[DefaultValue(Int32.MinValue)]
		[TypeConverter(typeof(PixelValueConverter))]
		public int LeftIconCellWidth
		{
			get { return SerializableStateBag.GetInt(ReadState(), 0); }
			set { WriteState()[0] = value; }
		}

		/// <summary>
		/// Gets or sets the width reserved for right icon cell during runtime if right icon is not specified.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("Gets or sets the width reserved for right icon cell during runtime if right icon is not specified. ")]
		[DefaultValue(Int32.MinValue)]
		[TypeConverter(typeof(PixelValueConverter))]
		public int RightIconCellWidth
		{
			get { return SerializableStateBag.GetInt(ReadState(), 1); }
			set { WriteState()[1] = value; }
		}

		/// <summary>
		/// The url of the image that is displayed on the left side of the entire group.  This image is usually used as backgroup image of left icons.
		/// </summary>
		[Category("\t\t\t\tAppearance")]
		[Description("The url of the image that is displayed on the left side of the entire group.  This image is usually used as backgroup image of left icons. ")]
		[Editor(typeof(ImagePreviewEditor),typeof(UITypeEditor))]
		[DefaultValue(null)]
		public string SideImage
		{
			get { return SerializableStateBag.GetString(ReadState(), 3); }
			set { WriteState()[3]=value; }
		}

		internal override void CopyFrom(NavigationItemGroup source, bool deep, bool overwrite)
		{
			base.CopyFrom(source, deep, overwrite);
			BaseMenuItemGroup src=(BaseMenuItemGroup)source;
			Orientation=src.Orientation;
			LeftIconCellWidth=src.LeftIconCellWidth;
			RightIconCellWidth=src.RightIconCellWidth;
			SideImage=src.SideImage;

		}

		internal override void MergeFrom(NavigationItemGroup source, bool lookOnly)
		{
			base.MergeFrom(source, lookOnly);
			BaseMenuItemGroup p=(BaseMenuItemGroup)source;
			LeftIconCellWidth=NavigationItem.MergeValue(LeftIconCellWidth,p.LeftIconCellWidth);
			RightIconCellWidth=NavigationItem.MergeValue(RightIconCellWidth,p.RightIconCellWidth);
			SideImage=NavigationItem.MergeValue(SideImage,p.SideImage);


			if(Orientation==Orientation.Auto)
			{
				Orientation=p.Orientation;
			}
		}

		protected override bool IsDefaultLook()
		{
			if(!base.IsDefaultLook())
				return false;
			if(LeftIconCellWidth!=Int32.MinValue)
				return false;
			if(RightIconCellWidth!=Int32.MinValue)
				return false;
			if(StringHelpers.IsNonEmpty(this.SideImage))
				return false;
			return true;
		}

		internal override void RefreshItems()
		{
			base.RefreshItems();
			SideImage=Owner.navigator.ResolveImagePath(SideImage);
		}
	}
}
