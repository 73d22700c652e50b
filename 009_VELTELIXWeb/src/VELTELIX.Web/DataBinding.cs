/*
 * Describes one binding between a data field and a property. Its four values are depth, data
 * field, format string and property name, and they sit in slots 0 to 3 of a StateNode so they can
 * be serialized as a part. Reads go through Values and writes go through ValuesForWrite. CopyFrom
 * moves all four values across by using the public setters.
 */
using System.Text;
using System.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// Describes how a data field is bound to a property.
	/// </summary>
	public class DataBinding : IPartProvider
	{
		/// <summary>
		/// Set by DataBindingCollection's IList.Add to that collection; the typed Add there leaves
		/// it unchanged.
		/// </summary>
		internal DataBindingCollection ownerCollection;

		StateNode IPartProvider.GetPart()
		{
			return m_state;
		}

		/// <summary>
		/// Gets the stored values.
		/// </summary>
		protected SerializableStateBag Values
		{
			get
			{
				return m_state.State;
			}
		}

		/// <summary>
		/// Gets the stored values, creating them if needed.
		/// </summary>
		protected SerializableStateBag ValuesForWrite
		{
			get
			{
				return m_state.EnsuredState;
			}
		}

		#region List items for serialization
		/// <summary>
		/// #0: Depth.
		/// </summary>
		[DefaultValue(-1)]public int Depth
		{
			get
			{
				return SerializableStateBag.GetInt(Values, DataBindingKeys.DepthIndex, -1);
			}
			set
			{
				// Uses the same -1 default as the getter above, so keep the two values in step.
				ValuesForWrite.SetInt(DataBindingKeys.DepthIndex, value, -1);
			}
		}

		/// <summary>
		/// #1: DataField
		/// </summary>
		public string DataField
		{
			get
			{
				return SerializableStateBag.GetString(Values, DataBindingKeys.DataFieldIndex);
			}
			set
			{
				ValuesForWrite[DataBindingKeys.DataFieldIndex] = value;
			}
		}
		/// <summary>
		/// #2: DataFormatString.
		/// </summary>
		public string DataFormatString
		{
			get
			{
				return SerializableStateBag.GetString(Values, DataBindingKeys.DataFormatStringIndex);
			}
			set
			{
				ValuesForWrite[DataBindingKeys.DataFormatStringIndex] = value;
			}
		}
		/// <summary>
		/// #3: PropertyName.
		/// </summary>
		[TypeConverter(typeof(DataMemberConverter))]
		[Editor(typeof(DataFieldListEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Property
		{
			get
			{
				return SerializableStateBag.GetString(Values, DataBindingKeys.PropertyIndex);
			}
			set
			{
				ValuesForWrite[DataBindingKeys.PropertyIndex] = value;
			}
		}
		#endregion

		/// <summary>
		/// Copies value by value through the setters, so the target keeps its own m_state rather
		/// than sharing the source's; a null source throws a NullReferenceException on the first
		/// read.
		/// </summary>
		internal void CopyFrom(DataBinding source)
		{
			Depth = source.Depth;
			DataField = source.DataField;
			DataFormatString = source.DataFormatString;
			Property = source.Property;
		}

		/// <summary>
		/// Holds all four values, addressed by the index constants in DataBindingKeys.
		/// </summary>
		private StateNode m_state = new StateNode(0, 4);

		internal int lastDepth = -1;

		/// <summary>
		/// Slot numbers into m_state shared by the getters and setters; changing one moves where
		/// that property is stored in serialized state.
		/// </summary>
		private class DataBindingKeys
		{
			public const int DepthIndex = 0;
			public const int DataFieldIndex = 1;
			public const int DataFormatStringIndex = 2;
			public const int PropertyIndex = 3;
			public const int ReservedIndex = 4;
		}
	}
}
