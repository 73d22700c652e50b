using System.ComponentModel;
using System.Web.UI;

namespace VELTELIX.Web
{
	/// <summary>
	/// A list item used in a ListBox.
	/// </summary>
	public class ListBoxItem {
		private const int _STATE__SELECTED = 0x01;
		private const int _STATE__DISABLED = 0x02;
		private const int _STATE__INVISIBLE = 0x04;
		
		internal ListBox Owner;
		internal object DataItem;
		internal int _itemIndex;
		internal System.Web.UI.WebControls.ListItemType ItemKind;
		private ListBoxItemContainer _container;
		internal int _itemStates;
		
		private string _text;
		private string _value;
		private string _icon;
		
		internal ListBoxItem(int itemIndex, System.Web.UI.WebControls.ListItemType itemType) {
			_itemIndex = itemIndex;
			ItemKind = itemType;
		}
		
		public ListBoxItem() : this(-1, System.Web.UI.WebControls.ListItemType.Item) {
		}
		
		public ListBoxItem(string text) : this(-1, System.Web.UI.WebControls.ListItemType.Item) {
			this.Text = text;
		}
		
		public ListBoxItemContainer Container {
			get {
				if(_container == null) {
					_container = new ListBoxItemContainer(this);
				}
				return _container;
			}
		}
		
		internal object[] ToClientArray() {
			return new object[]{ this.Container.ClientID, this.Text, this.Value, this.Icon, _itemStates};
		}
		
		//* Properties -------------------------------------------//
		
		/// <summary>
		/// Get type of the current item.
		/// </summary>
		public System.Web.UI.WebControls.ListItemType ItemType {
			get {
				return ItemKind;
			}
		}
		
		/// <summary>
		/// Get item's index.
		/// </summary>
		public int ItemIndex{
			get{ return _itemIndex;	}
		}
		
		//* Private methods --------------------------------------//
		
		private bool GetState(int stateFlag){
			return ((_itemStates & stateFlag) != 0);
		}
		private void SetState(int stateFlag, bool value) {
			_itemStates = _itemStates & ~stateFlag;
			if(value) {
				_itemStates = _itemStates | stateFlag;
			}
		}
		//* Public properties ------------------------------------//
		
        /// <summary>
        /// Gets or sets whether an item is selected.
        /// </summary>
        public bool Selected{
			get {
				return GetState(_STATE__SELECTED);
			}
			set {
				SetState(_STATE__SELECTED, value);
			}
		}
        
        /// <summary>
        /// Gets or sets whether an item is enabled.
        /// </summary>
		public bool Enabled {
			get {
				return !GetState(_STATE__DISABLED);
			}
			set {
				SetState(_STATE__DISABLED, !value);
			}
		}
        
        /// <summary>
        /// Gets or sets whether an item is visible.
        /// </summary>
		public bool Visible {
			get {
				return !GetState(_STATE__INVISIBLE);
			}
			set {
				SetState(_STATE__INVISIBLE, !value);
			}
		}
        
        /// <summary>
        /// Gets or sets the item's text.
        /// </summary>
        public string Text {
			get {
				return _text;
			}
			set {
				_text = value;
			}
		}
        
        /// <summary>
        /// Gets or sets the item's value.
        /// </summary>
		public string Value {
			get {
				return _value;
			}
			set {
				_value = value;
			}
		}
        
        /// <summary>
        /// Gets or sets the item's icon.
        /// </summary>
		public string Icon {
			get{ return _icon;}
			set{ _icon = value;}
		}
		
		internal ListBoxItem Clone() {
			ListBoxItem result = new ListBoxItem();
			result._itemStates = _itemStates;
			result.ItemKind = ItemKind;
			result._icon= _icon;
			result._text= _text;
			result._value= _value;
			return result;
		}
	}
}
