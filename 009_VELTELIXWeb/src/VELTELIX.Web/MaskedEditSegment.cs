using System;
using System.Drawing.Design;
using System.ComponentModel;
using App.Internal;

namespace VELTELIX.Web
{
	/// <summary>
	/// Represents a segment in the mask of a masked edit control.
	/// </summary>
	public class MaskedEditSegment : IPartProvider, IToggleable
	{
		internal MaskedEditSegmentCollection ownerCollection;
		private PairedStateNode _vs;
		private bool _isValid;
		private bool _dirty = false;

		private SerializableStateBag ReadState()
		{
			return _vs.State;
		}
		private SerializableStateBag WriteState()
		{
			return _vs.EnsuredState;
		}

		StateNode IPartProvider.GetPart ()
		{
			return this.GetPart();
		}

		protected virtual PairedStateNode GetPart()
		{
			return this._vs;
		}

		private enum SegmentField
		{
			Default = 0,
			SegmentType2 = 0,
			Text2 = 1,
			IsRequired2 = 2,
			MinValue2 = 3,
			MaxValue2 = 4,
			Choices2 = 5,
			Mask2 = 6,
			Decimals2 = 7,
			Size = 8
		}


		/// <summary>
		/// Creates a copy of this segment.
		/// </summary>
		/// <returns>A new segment with the same settings as this segment.</returns>
		internal MaskedEditSegment Clone()
		{
			MaskedEditSegment maskedEditSegment = new MaskedEditSegment();
			maskedEditSegment.SegmentType = this.SegmentType;
			maskedEditSegment.Text = this.Text;
			maskedEditSegment.MinValue = this.MinValue;
			maskedEditSegment.MaxValue = this.MaxValue;
			maskedEditSegment.Choices = this.Choices;
			maskedEditSegment.Decimals = this.Decimals;
			maskedEditSegment.IsRequired = this.IsRequired;
			maskedEditSegment.Mask = this.Mask;
			return maskedEditSegment;
		}

		/// <summary>
		/// Creates a MaskedEditSegment instance that represents a mask segment.
		/// </summary>
		/// <param name="mask">The mask string for the mask segment.</param> 
		/// <returns>
		/// A MaskedEditSegment instance that represents a mask segment.
		/// </returns>
		public static MaskedEditSegment CreateMaskSegment(string mask)
		{
			MaskedEditSegment maskedEditSegment = new MaskedEditSegment();
			maskedEditSegment.SegmentType = MaskedEditSegmentType.Mask;
			maskedEditSegment.Mask = mask;
			return maskedEditSegment;
		}

		/// <summary>
		/// Creates a MaskedEditSegment instance that represents a literal segment.
		/// </summary>
		/// <param name="literal">The literal string for the literal segment.</param>
		/// <returns>
		/// A MaskedEditSegment instance that represents a literal segment.
		/// </returns>
		public static MaskedEditSegment CreateLiteralSegment(string literal)
		{
			MaskedEditSegment maskedEditSegment = new MaskedEditSegment();
			maskedEditSegment.SegmentType = MaskedEditSegmentType.Literal;
			maskedEditSegment.Text = literal;
			return maskedEditSegment;
		}

		/// <summary>
		/// Creates a MaskedEditSegment instance that represents a choice segment.
		/// </summary>
		/// <param name="choices">The choices string for the choice segment.</param>
		/// <returns>
		/// A MaskedEditSegment instance that represents a choice segment.
		/// </returns>
		public static MaskedEditSegment CreateChoiceSegment(string choices)
		{
			MaskedEditSegment maskedEditSegment = new MaskedEditSegment();
			maskedEditSegment.SegmentType = MaskedEditSegmentType.Choice;
			maskedEditSegment.Choices = choices;
			return maskedEditSegment;
		}

		/// <summary>
		/// Creates a MaskedEditSegment instance that represents a number segment.
		/// </summary>
		/// <param name="minValue">The min value of the number segment.</param>
		/// <param name="maxValue">The max value of the number segment.</param>
		/// <param name="decimal">Specifies the desired number of decimal places.</param>
		/// <returns>
		/// A MaskedEditSegment instance that represents a number segment.
		/// </returns>
		public static MaskedEditSegment CreateNumberSegment(int minValue, int maxValue, int @decimal)
		{
			MaskedEditSegment maskedEditSegment = new MaskedEditSegment();
			maskedEditSegment.SegmentType = MaskedEditSegmentType.Number;
			maskedEditSegment.MinValue = (double)minValue;
			maskedEditSegment.MaxValue = (double)maxValue;
			maskedEditSegment.Decimals = @decimal;
			return maskedEditSegment;
		}

		/// <summary>
		/// Creates a MaskedEditSegment instance that represents a number segment.
		/// </summary>
		/// <param name="minValue">The min value of the number segment.</param>
		/// <param name="maxValue">The max value of the number segment.</param>
		/// <returns>
		/// A MaskedEditSegment instance that represents a number segment.
		/// </returns>
		public static MaskedEditSegment CreateNumberSegment(int minValue, int maxValue)
		{
			return MaskedEditSegment.CreateNumberSegment(minValue, maxValue, 0);
		}

		/// <summary>
		/// Initializes a new instance of the MaskedEditSegment class.
		/// </summary>
		public MaskedEditSegment()
		{this._vs = new PairedStateNode(null, 0, 8);
		}

		/// <summary>
		/// Gets or sets the type of the segment.
		/// </summary>
		[DefaultValue(MaskedEditSegmentType.Literal)]
		[Description("Gets or sets the type of the segment.")]
		public MaskedEditSegmentType SegmentType
		{
			get
			{
				return (MaskedEditSegmentType)SerializableStateBag.GetInt(ReadState(), 0, 0);
			}
			set
			{
				WriteState().SetInt(0, (int)value, 0);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this segment is required. 
		/// </summary>
		[Description("Gets or sets a value indicating whether this segment is required.")]
		[DefaultValue(typeof(bool), "False")]
		public bool IsRequired
		{
			get
			{
				return SerializableStateBag.GetInt(ReadState(), 2, 0) != 0;
			}
			set
			{
				WriteState().SetInt(2, (value ? 1 : 0), 0);
			}
		}

		/// <summary>
		/// Gets or sets the text of the segment.
		/// </summary>
		[DefaultValue(null)]
		[Description("Gets or sets the text of the segment.")]
		public string Text
		{
			get
			{
				string text = SerializableStateBag.GetString(ReadState(), 1, (string)null);
				if (( ownerCollection != null ) && ( ownerCollection.Owner != null ) && !ownerCollection.Owner.IsSynced() && !WebControlBase.IsRuntimeActive())
				{
					text = DesignerServices.RuntimeConfig.GetSegmentText(this, text);
				}
				return text;
			}
			set
			{
				WriteState().SetString(1, value, null);
				_dirty = false;
			}
		}

		/// <summary>
		/// Gets or sets the minimum value of the segment.
		/// </summary>
		[DefaultValue(0d)]
		[Description("Gets or sets the minimum value of the segment.")]
		public double MinValue
		{
			get
			{
				object o = WriteState()[3];
				if (o == null)
				{
					return 0;
				}
				return Double.Parse((string)o);
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				if (value == 0)
				{
					WriteState()[3] = null;
					return;
				}
				WriteState()[3] = value.ToString();
			}
		}

		private const double DefaultMaxValue = 999999999;


		/// <summary>
		/// Gets or sets the maximum value of the segment.
		/// </summary>
		[DefaultValue(999999999d)]
		[Description("Gets or sets the maximum value of the segment.")]
		public double MaxValue
		{
			get
			{
				object o = WriteState()[4];
				if (o == null)
				{
					return MaskedEditSegment.DefaultMaxValue;
				}
				return Double.Parse((string)o);
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				if (value == MaskedEditSegment.DefaultMaxValue)
				{
					WriteState()[4] = null;
					return;
				}
				WriteState()[4] = value.ToString();
			}
		}

		/// <summary>
		/// Specifies the desired number of decimal places for a Number segment.
		/// </summary>
		[DefaultValue(0)]
		[Description("Specifies the desired number of decimal places for a Number segment.")]
		public int Decimals
		{
			get
			{
				return SerializableStateBag.GetInt(ReadState(), 7, 0);
			}
			set
			{
				WriteState().SetInt(7, (int)value, 0);
			}
		}

		/// <summary>
		/// Gets or sets the list of choices for this segment.
		/// </summary>
		[DefaultValue(null)]
		[Description("Gets or sets the list of choices for this segment.")]
		public string Choices
		{
			get
			{
				return SerializableStateBag.GetString(ReadState(), 5, (string)null);
			}
			set
			{
				WriteState().SetString(5, value, null);
			}
		}

		/// <summary>
		/// Gets or sets the mask for this segment.
		/// </summary>
		[Description("Gets or sets the mask for this segment.")]
		[DefaultValue(null)]
		public string Mask
		{
			get
			{
				return SerializableStateBag.GetString(ReadState(), 6, (string)null);
			}
			set
			{
				WriteState().SetString(6, value, null);
			}
		}

		void IToggleable.SetChecked (bool isValid)
		{
			this._isValid = isValid;
			this._dirty = true;
		}
		void IToggleable.Toggle ()
		{
			this._isValid = false;
			this._dirty = false;
		}

		/// <summary>
		/// Gets a value indicating whether the input is valid.
		/// </summary>
		[Browsable(false)]
		[Description("Gets a value indicating whether the input is valid.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsValid
		{
			get
			{
				if (this.ownerCollection == null || this.ownerCollection.Owner == null || this.ownerCollection.Owner.IsSynced())
				{
					return true;
				}
				if (!this._dirty)
				{
					string text = SerializableStateBag.GetString(ReadState(), 1, (string)null);
					DesignerServices.RuntimeConfig.GetSegmentText(this, text);
				}
				return this._isValid;
			}
		}

	}
}
