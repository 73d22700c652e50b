/*
 * Turns server objects into JavaScript expression text. SerializeValue switches on the type code.
 * Primitives and strings become literals, arrays become bracketed lists, and styles, colors and
 * state tokens are handled specially. Any other object goes to ForType, which matches its type
 * against the typeInfos table and caches one ObjectScripter per full type name. That scripter
 * supplies a constructor name, and through its CallbackTypeInfo's FormatParameter the argument
 * text, giving "new Ctor(args)".
 */
using System;
using System.Reflection;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing;
using System.Xml.Serialization;
using System.Resources;
using System.Globalization;
using System.Drawing.Text;
using App.Internal;

namespace App.Internal
{
	internal class ObjectScripter
	{
		public const string TypeKeyPrefix = "rft";

		private string key;
		private Type type;
		private string constructorName;
		private CallbackTypeInfo typeInfo;
		/// <summary>
		/// Order matters. The constructor scans from the end and takes the first entry the value's
		/// type is assignable to, so a later entry wins over an earlier one that also matches.
		/// Several types share a constructor name, such as _fx_Items.
		/// </summary>
		private static CallbackTypeInfo[] typeInfos = new CallbackTypeInfo[]{
			new CallbackTypeInfo(typeof(RectangleState),"_fx_Rect_InitFromArray"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.NavigationItemText),"_fx_MenuItemText"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.NavigationItemImages),"_fx_NavigationItemImagesWrapper"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.NavigationItemStyles),"_fx_MenuItemStyles"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.Effect),"_fx_EffectData"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.Menu),"_fx_Menu"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.ContextMenu),"_fx_Menu"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.PageContextMenu),"_fx_Menu"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.SlideMenu),"_fx_SlideMenu"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.MenuItem),"_fx_MenuItem"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.MenuLookItemCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.MenuItemCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.MenuGroup),"_fx_MenuGroup"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.MenuItemImages),"_fx_MenuItemImages"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.TabStrip),"_fx_TabStrip"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.TabItem),"_fx_MenuItem"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.TabLookItemCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.TabItemCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.TabItemGroup),"_fx_TabItemGroup"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.TreeView),"_fx_TreeView"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.TreeNode),"_fx_TreeNode"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.TreeLookNodeCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.TreeNodeCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.TreeNodeGroup),"_fx_TreeNodeGroup"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.Callback),"_fx_Callback"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.CallbackPanel),"_fx_Callback"),
			new CallbackTypeInfo(typeof(ActionCallback),"_fx_Callback"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.Calendar),"_fx_Calendar"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.PopupCalendar),"_fx_PopupCalendar"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.DatePicker),"_fx_DatePicker"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.Grid),"_fx_Grid"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.GridColumn),"_fx_GridColumn"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.GridColumnCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.GridItemStyleSetCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.GridItemStyleSet),"_fx_GridStyleSet"),


			new CallbackTypeInfo(typeof(VELTELIX.Web.ProgressBar),"_fx_ProgressBar"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.Dialog),"_fx_Dialog"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.AJAXUploader),"_fx_AJAXUploader"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.AJAXUploaderProgressDialog),"_fx_UploaderProgressDialog"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.SpellCheckerDialog),"_fx_SpellCheckerDialog"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.MaskedEdit),"_fx_MaskEditWrapper"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.MaskedEditSegment),"_fx_MaskEditSegmentWrapper"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.MaskedEditSegmentCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.Splitter),"_fx_Splitter"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.SpellChecker),"_fx_SpellChecker"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.EditorStyle),"_fx_EditorStyle"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.EditorTabButtonStyles),"_fx_EditorTabButtonStyles"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.EditorStyleCollection),"_fx_Items"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.Editor),"_fx_Editor"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.ColorPicker),"_fx_ColorPicker"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.ToolBar),"_fx_ToolBar"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.ToolBarItem),"_fx_ToolBarItem"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.ToolBarItemCollection),"_fx_Items"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.FileExplorer),"_fx_Explorer"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.FileExplorerHolder),"_fx_ExplorerHolder"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.Floater),"_fx_Floater"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.ImageZoom),"_fx_ImageZoom"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.ComboBox),"_fx_ComboBox"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.ControlFrame),"_fx_WebControl"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.ToolTip),"_fx_ToolTip"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.Rating),"_fx_Rating"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.Slider),"_fx_Slider"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.RangeSlider),"_fx_RangeSlider"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.ImageInfo),"_fx_ImageButton"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.Slide),"_fx_Slide"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.Flyout),"_fx_Flyout"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.EditableLabel),"_fx_EditableLabelWrapper"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.Downloader),"_fx_Downloader"),

			new CallbackTypeInfo(typeof(VELTELIX.Web.ScriptEvent),"_fx_ScriptEvent"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.ListBox),"_fx_ListBox"),
			new CallbackTypeInfo(typeof(VELTELIX.Web.Captcha),"_fx_Captcha"),
			new CallbackTypeInfo(typeof(FeatureControl),"_fx_Void"),
		};

		/// <summary>
		/// Shared by all callers and keyed only by the type's full name.
		/// </summary>
		protected static Hashtable cache = new Hashtable();

		/// <summary>
		/// The library argument is only passed to the constructor of a new scripter, which does not
		/// store it, so a cached scripter is returned whatever library is given. The lock makes
		/// concurrent first lookups for a type end up with one shared scripter.
		/// </summary>
		public static ObjectScripter ForType(ScriptLibrary library,Type valueType)
		{
			if (valueType.IsArray)
				throw new ArgumentException("GetNewArrayScript should be used for array type");
			if (Type.GetTypeCode(valueType)!=TypeCode.Object)
				throw new ArgumentException("Type should be an object type");

			string cacheKey = "refl:"+valueType.FullName;

			lock (cache)
			{
				object cached = cache[cacheKey];
				if (cached!=null)
					return (ObjectScripter) cached;

				// create a new one
				ObjectScripter scripter = new ObjectScripter(library,cacheKey,valueType);
				cache[cacheKey] = scripter;

				// return that one
				return scripter;
			}
		}

		private ObjectScripter(ScriptLibrary library,string key,Type valueType)
		{
			this.key = key;
			type = valueType;

			// scan all the instances of scripters
			for (int index = typeInfos.Length-1;index>=0;index--)
			{
				if (typeInfos[index].ControlType.IsAssignableFrom(valueType))
				{ 
					// this is the right one. use the deepest type
					typeInfo = typeInfos[index];
					break;
				}
			}
			if (typeInfo==null)
				throw new Exception("Scripter not found for type "+valueType.FullName);

			// The entry's HiddenFieldName is used as the constructor name, and a null name throws.
			constructorName = typeInfo.HiddenFieldName;
			if (constructorName==null)
				throw new Exception(string.Format("Scripter for type {0} must have a constructor name. Scripter without constructor name is no longer supported.",valueType.FullName));
		}

		public Type ScripterType
		{
			get
			{
				return type;
			}
		}

		public string ConstructorName
		{
			get
			{
				return constructorName;
			}
		}

		/// <summary>
		/// Example with int[] {1, int.MinValue, 3, int.MinValue}. After "3" the buffer is "[1,,3"
		/// and usedLength is 5. The last item adds only ",", which is cut back, giving "[1,,3]". An
		/// array whose items are all empty gives "[]".
		/// </summary>
		static private string SerializeArray(ScriptLibrary library,Type elementType,Array values)
		{
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			buffer.Append('[');
			int usedLength = 1;
			for (int index = 0;index<values.Length;index++)
			{
				if (index!=0)
					buffer.Append(',');
				object item = values.GetValue(index);
				Type itemType = elementType;
				// For object[] each item is serialized by its runtime type. A null item keeps
				// typeof(object), which SerializeValue turns into "null".
				if (elementType==typeof(object))
				{
					if (item!=null)
						itemType = item.GetType();
				}
				string itemScript = SerializeValue(library,itemType,item);
				// Items serialized as null or as an empty quoted string become empty slots between
				// commas.
				if (itemScript=="null" || itemScript=="\"\"")
					itemScript = string.Empty;
				buffer.Append(itemScript);
				// usedLength marks the end of the last non-empty item, so trailing empty slots and
				// their commas are dropped.
				if (itemScript!=string.Empty)
					usedLength = buffer.Length;
			}

			// Don't include the trailing empty items
			if (buffer.Length!=usedLength)
				buffer.Length = usedLength;

			buffer.Append(']');
			return buffer.ToString();
		}

		/// <summary>
		/// null is encoded as an empty quoted string.
		/// </summary>
		public static string EncodeString(string text)
		{
			if (text==null)
				text = string.Empty;
			return ScriptEscaper.QuoteString(text);
		}

		static string SerializeValue(ScriptLibrary library,Type valueType,object value)
		{
			// Type codes without a case, such as DateTime, DBNull and Empty, fall out of the
			// switch to the exception at the end.
			switch (Type.GetTypeCode(valueType))
			{
				case TypeCode.Boolean:
					// Booleans are written as 1 and 0.
					return ((bool) value==true)? "1":"0";
				case TypeCode.Byte:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return Convert.ToUInt64(value).ToString();
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.Int64:
					return Convert.ToInt64(value).ToString();
				case TypeCode.Int32:
					// int.MinValue serves as the no-value marker for Int32 and is written as null.
					// The other integer types have no such marker.
					bool isNull = (int.MinValue==(int) value);
					if (isNull)
						return "null";
					return ((int) value).ToString();
				case TypeCode.Char:
					return EncodeString(value.ToString());
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					// numbers are always written in the invariant culture
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				case TypeCode.String:
					return EncodeString((string) value);
				case TypeCode.Object:
				{

                    // A null object of any reference type is written as null.
                    if (value==null)
						return "null";
					if (valueType.IsArray)
						return SerializeArray(library,valueType.GetElementType(),(Array) value);

					// if the type is a ElementStyle, we use the CssClass of the style
					if (typeof(VELTELIX.Web.ElementStyle).IsInstanceOfType(value))
					{
						// GetPart().GetState() is called before CssClass is read. A style without
						// a class gives an empty string rather than "null", and inside an array
						// that becomes an empty slot.
						IPartProvider partProvider = (IPartProvider)value;
						StateNode node = partProvider.GetPart();
                        node.GetState();

                        string cssClass = ((VELTELIX.Web.ElementStyle) value).CssClass;
						if (StringHelpers.IsNonEmpty(cssClass))
							return EncodeString(cssClass);
						return string.Empty;
					}

					// if the type is a Color, we create directly from the color (a special case)
					if (value is System.Drawing.Color)
					{
						Color color = (Color) value;
						// Color.Empty becomes null. Any other color is converted by
						// InlineStyle.ColorToString and quoted.
						if (color!=System.Drawing.Color.Empty)
							return EncodeString(VELTELIX.Web.InlineStyle.ColorToString(color));
						return "null";
					}

					// special case - create value from script 
					if (typeof(StateToken).IsInstanceOfType(value))
						return ((StateToken)value).Value;

					// lookup scripter type
					ObjectScripter scripter = ForType(library,valueType);
					if (scripter==null)
						throw new Exception(string.Format("Type {0} not registered.",valueType.FullName));

					// the method call returns params
					string result = "null";
					// Argument text that is null, "()" or "([])" gives "null". Otherwise "new " is
					// followed by the constructor's function symbol and the arguments.
					string parameters = scripter.SerializeInstance(library,value);
					if (parameters!=null)
						if (parameters!="()")
							if (parameters!="([])")
								result = string.Format("new {0}{1}",ScriptLibrary.GetFunctionSymbol(scripter.ConstructorName),parameters);

					return result;
				}

			}

			// exception: type not recognized
			throw new Exception("Invalid value type");
		}

		/// <summary>
		/// Uses the value's runtime type; null gives "null".
		/// </summary>
		public static string SerializeValue(ScriptLibrary library,Object value)
		{
			if (value==null)
				return "null";
			return SerializeValue(library,value.GetType(),value);
		}

		public string SerializeInstance(ScriptLibrary library,Object value)
		{
			// The returned text is the parenthesized argument list that SerializeValue checks for
			// emptiness.
			return typeInfo.FormatParameter(library,value);			
		}

	}
}
