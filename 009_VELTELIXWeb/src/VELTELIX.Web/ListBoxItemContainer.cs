/*
 * Wraps one ListBoxItem in a naming container that data-binding expressions can read through
 * IDataItemContainer. Index and data come straight from the item. The item's state flags, text,
 * value and icon travel in view state. Rendering writes a div whose style is chosen from the
 * owning ListBox by item type, selection, odd index and enabled flag. DataBind is skipped for
 * items the owner counts as already loaded.
 */
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using App.Internal;
using System.Web.UI.WebControls;

namespace VELTELIX.Web
{
	public class ListBoxItemContainer : System.Web.UI.Control, INamingContainer, IDataItemContainer {
		ListBoxItem _item;
		
		/// <summary>
		/// The helper runs in the constructor so the client ID mode is set before Render reads
		/// ClientID for the div id.
		/// </summary>
		internal ListBoxItemContainer(ListBoxItem item) {
			_item = item;
			ClientIdModeHelper.ForceAutoClientIdMode(this);
		}
		
		/// <summary>
		/// Gets the ListBoxItem object.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Gets the ListBoxItem object.")]
		public ListBoxItem Item {
			get{ return _item;}
		}
		
		/// <summary>
		/// Gets the item index.
		/// </summary>
		[Browsable(false)]
        [System.ComponentModel.Description("Gets the item index.")]
        public int ItemIndex {
			get{ return _item._itemIndex; }
		}
		
		public object DataItem {
			get{ return _item.DataItem;}
			set{ _item.DataItem = value;}
		}
		
		/// <summary>
		/// The data index and the display index both report ItemIndex, so they are always equal.
		/// </summary>
		int IDataItemContainer.DataItemIndex {
			get{ return this.ItemIndex;}
		}
		
		int IDataItemContainer.DisplayIndex {
			get{ return this.ItemIndex;}
		}
		
		/// <summary>
		/// Items whose index is below the owner's loadedItemCount return without binding. With
		/// loadedItemCount 3, items 0 to 2 skip and item 3 binds. An item with no owner always
		/// binds.
		/// </summary>
		public override void DataBind() {
			if(_item != null && _item.Owner != null){
				if(_item._itemIndex < _item.Owner.loadedItemCount) {
					return;
				}
			}
			base.DataBind();
		}
		
		/// <summary>
		/// The layout is Triplet(base state, state flags, Triplet(Text, Value, Icon)), and
		/// LoadViewState must read exactly this shape.
		/// </summary>
		protected override object SaveViewState(){
			return new Triplet(base.SaveViewState(),
			                   _item._itemStates,
			                   new Triplet(_item.Text,
			                               _item.Value,
			                               _item.Icon));
		}
		
		protected override void LoadViewState(object savedState) {
			Triplet data = (Triplet)savedState;
			// Base state is restored only when it is non-null, but Second is unboxed to int and
			// must be present.
			if(data.First != null) {
				base.LoadViewState(data.First);
			}
			_item._itemStates = (int)data.Second;
			data = (Triplet)data.Third;
			_item.Text = (string)data.First;
			_item.Value = (string)data.Second;
			_item.Icon = (string)data.Third;
		}
		
		protected override void Render(HtmlTextWriter writer){
			writer.Write(string.Format("<div id=\"{0}\" ", this.ClientID));
			ListBox listBox = _item.Owner;
			VELTELIX.Web.ElementStyle style = null;
			// Header and footer use their own styles, and any other item type leaves style null.
			switch(_item.ItemType) {
				case System.Web.UI.WebControls.ListItemType.Header:
					style = listBox.HeaderStyle;
					break;
				case System.Web.UI.WebControls.ListItemType.Footer:
					style = listBox.FooterStyle;
					break;
				case System.Web.UI.WebControls.ListItemType.Item:
					style = listBox.ItemStyle;
					// A selected style that is not empty wins first. Otherwise an odd index takes
					// a non-empty alternate style. A non-empty disabled style then overrides both.
					// A disabled item at index 3 therefore ends with the disabled style.
					if(_item.Selected && !listBox.SelectedItemStyle.IsEmpty) {
						style = listBox.SelectedItemStyle;
					}else if((_item._itemIndex % 2) == 1) {
						if(!listBox.AlternateItemStyle.IsEmpty) {
							style = listBox.AlternateItemStyle;
						}
					}
					if(!_item.Enabled) {
						if(!listBox.DisabledItemStyle.IsEmpty) {
							style = listBox.DisabledItemStyle;
						}
					}
					break;
			}
			
			((IStyledRenderer)listBox.GetState()).ApplyElementStyle(writer, style, listBox.HasState() && !WebControlBase.IsRuntimeActive());
			// The display:none attribute is written only at runtime or when the list box has no
			// state.
			if(WebControlBase.IsRuntimeActive() || !listBox.HasState()){
				if(!_item.Visible) {
					writer.Write(" style='display:none'");
				}
			}
			writer.Write(">");
			base.Render(writer);
			writer.Write("</div>");
		}
	}
}
