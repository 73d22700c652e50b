/*
 * Describes an effect by type, duration and steps, stored in a state node under integer keys 0, 1
 * and 2 that a container reaches through IPartProvider.GetPart. Consts.IntNotSet marks an unset
 * duration or step count, and MergeDefaults fills such gaps from a default effect. EffectConverter
 * and EffectDeserializer turn designer text or a drop-down choice into an Effect carrying only its
 * Type.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

namespace VELTELIX.Web
{
	[TypeConverter(typeof(Effect.EffectConverter))]
	public class Effect : App.Internal.IPartProvider
	{
        /// <summary>
        /// Reads go through the node's State and writes through its EnsuredState.
        /// </summary>
        protected App.Internal.SerializableStateBag ValueReader { get { return objDataRow.State; } }
        protected App.Internal.SerializableStateBag ValueWriter { get { return objDataRow.EnsuredState; } }
		App.Internal.StateNode App.Internal.IPartProvider.GetPart() {return objDataRow;}
		private App.Internal.StateNode objDataRow = new App.Internal.StateNode(EffectConstants.DurationNone, EffectConstants.DurationMax);

		[EditorBrowsable(EditorBrowsableState.Never)]
        public void CopyFrom(Effect anotherEffect)
		{
			// Copies all three values, unset ones included, so afterwards this equals
			// anotherEffect.
			this.Type = anotherEffect.Type;
			this.Duration = anotherEffect.Duration;
			this.Steps = anotherEffect.Steps;
		}

		/// <summary>
		/// Fills only values still unset: {Type NotSet, Duration 500, Steps unset} merged with {X,
		/// 200, 10} becomes {X, 500, 10}.
		/// </summary>
		internal void MergeDefaults(Effect DefaultEffect)
		{
			if(this.Type==EffectType.NotSet)
				this.Type = DefaultEffect.Type;
            if (this.Duration == Consts.IntNotSet)
				this.Duration = DefaultEffect.Duration;
            if (this.Steps == Consts.IntNotSet)
				this.Steps = DefaultEffect.Steps;	
		}



		public Effect()
		{
		}

		/// <summary>
		/// Serve as state keys: StepsNone for Type, StepsOne for Duration, StepsTwo for Steps.
		/// DurationNone and DurationMax are the arguments given to the StateNode constructor.
		/// </summary>
		private class EffectConstants
		{
			public const int StepsNone = 0;
			public const int StepsOne = 1;
			public const int StepsTwo = 2;
			public const int DurationNone = 0;
			public const int DurationMax = 3;
		}

		/// <summary>
		/// Equal when type, duration and steps all match; null or a non-Effect gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (!(obj is Effect))
				return false;
			Effect anotherEffect = (Effect) obj;
			if (this.Type != anotherEffect.Type)
				return false;
			return (this.Type == anotherEffect.Type
                && this.Duration == anotherEffect.Duration
                && this.Steps == anotherEffect.Steps);
		}

		public override int GetHashCode()
		{
            // Packs the values into shifted bit ranges: Type 2, Duration 3, Steps 1 gives 0x20301.
            // Larger values overlap and can collide, but equal effects still hash alike.
            return (int)this.Type << 16 | this.Duration << 8 | this.Steps;
		}

		#region Public Properties

		/// <summary>
		/// Type of the effect.
		/// </summary>
		[DefaultValue(EffectType.NotSet), NotifyParentProperty(true), Description("Effect type")]
		public EffectType Type
		{
			get
			{
                // Type is read and written with 0 as the third GetInt/SetInt argument, unlike
                // Duration and Steps.
                return (EffectType)App.Internal.SerializableStateBag.GetInt(this.ValueReader, EffectConstants.StepsNone, 0);
			}
			set
			{
				this.ValueWriter.SetInt(EffectConstants.StepsNone, (int)value, 0);
			}
		}




        [DefaultValue(Consts.IntNotSet), NotifyParentProperty(true), TypeConverter(typeof(App.Internal.PixelValueConverter)), Description("Specifies how long in milliseconds the effect should display.")]
        public int Duration
        {
            get
            {
                return App.Internal.SerializableStateBag.GetInt(this.ValueReader, EffectConstants.StepsOne);
            }
            set
            {
                this.ValueWriter[EffectConstants.StepsOne] = value;
            }
        }

        

        [DefaultValue(Consts.IntNotSet), NotifyParentProperty(true), TypeConverter(typeof(App.Internal.PixelValueConverter)), Description("Gets or sets the number of steps of showing the effect. More steps results in smoother effect.")]
        public int Steps
        {
            get
            {
                return App.Internal.SerializableStateBag.GetInt(this.ValueReader, EffectConstants.StepsTwo);
            }
            set
            {
                // Any negative count is stored as Consts.IntNotSet, so -5 reads back as unset and
                // IsEmpty treats it so.
                if (value < 0)
                    value = Consts.IntNotSet;
                this.ValueWriter[EffectConstants.StepsTwo] = value;
            }
        }


        internal bool IsEmpty
		{
            get
            {
                // True only when all three values are unset.
                return this.Type == EffectType.NotSet && this.Duration == Consts.IntNotSet && this.Steps == Consts.IntNotSet;
            }
		}
        #endregion

        #region EffectConverter
        internal class EffectConverter : App.Internal.BorderImagesConverter
	    {
		    /// <summary>
		    /// Passes the three property names as one pipe-separated string to the base converter.
		    /// </summary>
		    public EffectConverter():base(null,"Type|Duration|Steps")
		    {
		    }


		    #region Conversion Methods
		    /// <summary>
		    /// EffectConverter overrides CanConvertFrom
		    /// </summary>
		    /// <param name="context"></param>
		    /// <param name="sourceType"></param>
		    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		    {
			    if (sourceType == typeof(string)) 
				    return true;
		
			    return base.CanConvertFrom(context, sourceType);
		    }

			
		    /// <summary>
		    /// EffectConverter overrides ConvertFrom
		    /// </summary>
		    /// <param name="context"></param>
		    /// <param name="culture"></param>
		    /// <param name="value"></param>
		    public override object ConvertFrom(ITypeDescriptorContext context,CultureInfo culture,object value)
		    {
			    if (value is string ) 
			    {
				    Effect effectInst = new Effect();
				    // Parses the text as an EffectType name ignoring case, leaving Duration and
				    // Steps unset; an unknown name makes Enum.Parse throw ArgumentException.
				    effectInst.Type = (EffectType)Enum.Parse(typeof(EffectType), (string)value, true);
				    return effectInst ;
			    }
			    return base.ConvertFrom(context, culture, value);

		    }

		    /// <summary>
		    /// EffectConverter overrides ConvertTo
		    /// </summary>
		    /// <param name="context"></param>
		    /// <param name="culture"></param>
		    /// <param name="value"></param>
		    /// <param name="destinationType"></param>
		    public override object ConvertTo(ITypeDescriptorContext context,
			    CultureInfo culture,
			    object value,
			    Type destinationType)
		    {
			    if (destinationType == typeof(string))
			    {
				    if (value is Effect)
				    {
					    // Writes only the type name, so a string round trip keeps Type and drops
					    // Duration and Steps.
					    return ((Effect)value).Type.ToString();
				    }
			    }
			    return base.ConvertTo(context, culture, value, destinationType);
		    }
		    #endregion

		    #region Standard Values

		    /// <summary>
		    /// EffectConverter overrides GetStandardValuesSupported
		    /// </summary>
		    /// <param name="context"></param>
		    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		    {
			    return true;
		    }

		    /// <summary>
		    /// EffectConverter overrides GetStandardValues
		    /// </summary>
		    /// <param name="context"></param>
		    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		    {
			    // Offers one Effect per EffectType value, each with only Type set.
			    Array values = Enum.GetValues(typeof(EffectType));
			    Effect[] infos = new Effect[values.Length];
			    for (int i=0; i<infos.Length; i++) 
			    {
				    infos[i] = new Effect();
				    infos[i].Type = (EffectType)values.GetValue(i);
			    }
			    return new StandardValuesCollection(infos);
		    }
		    #endregion
	    }

        /// <summary>
        /// Drop-down editor over the EffectType values that yields an Effect rather than the bare
        /// enum value.
        /// </summary>
        internal class EffectDeserializer : App.Internal.EnumDropDownEditor
        {
            public EffectDeserializer(): base(typeof(EffectType))
            {

            }
            protected override object ResolveSelectedValue(App.Internal.TypeEditContext context, App.Internal.DropDownListEditor.ListItem effect_State, object value)
            {
                Effect info = new Effect();
                // Parses the selected item's text case-insensitively into a new Effect whose
                // Duration and Steps stay unset.
                info.Type = (EffectType)Enum.Parse(typeof(EffectType), effect_State.Text, true);
                return info;
            }
        }

        #endregion
    }
}
