/*
 * Describes a show/hide animation as a Freezable with a Type and a Duration in milliseconds. The
 * visibility controller filters effects through ValidateEffect and turns them with FlipHorizontal
 * or FlipVertical for popup placement. It then asks CreateFrame for the object that computes each
 * frame. A frozen default drop-down effect is built on first use and shared.
 */
namespace LorlaNor
{
    using Controls.Internal;
    using System;
    using System.Reflection;
    using System.Windows;

    [Obfuscation(Feature="rename", Exclude=true, ApplyToMembers=false)]
    public class Effect : Freezable
    {
        [Obfuscation(Feature="rename", Exclude=true)]
        public static DependencyProperty TypeProperty;
        [Obfuscation(Feature="rename", Exclude=true)]
        public static DependencyProperty DurationProperty;
        /// <summary>
        /// At the controller's 30 ms frame interval, 300 ms gives 10 frames.
        /// </summary>
        [Obfuscation(Feature="rename", Exclude=true)]
        public const int DefaultDuration = 300;
        private static Effect defaultDropDownEffect;

        static Effect()
        {
            FrameworkPropertyMetadata typeMetadata = new FrameworkPropertyMetadata(EffectType.None);
            TypeProperty = DependencyProperty.Register("Type", typeof(EffectType), typeof(Effect), typeMetadata);
            DurationProperty = DependencyProperty.Register("Duration", typeof(int), typeof(Effect), new FrameworkPropertyMetadata(DefaultDuration));
        }

        /// <summary>
        /// This sets Duration to 0 locally, overriding the 300 ms metadata default. ValidateEffect
        /// rejects such an effect until a longer Duration is set.
        /// </summary>
        public Effect() : this(EffectType.None, 0)
        {
        }

        public Effect(EffectType type, int duration) : this(type, duration, false)
        {
        }

        /// <summary>
        /// Freezing makes the instance read-only, so setting Type or Duration later throws.
        /// </summary>
        public Effect(EffectType type, int duration, bool frozen)
        {
            this.Type = type;
            this.Duration = duration;
            if (frozen)
            {
                this.Freeze();
            }
        }

        [Obfuscation(Feature="rename", Exclude=true)]
        public static Effect DefaultDropDownEffect
        {
            get
            {
                // Created and frozen on first read, so callers share one unmodifiable instance.
                if (Effect.defaultDropDownEffect == null)
                {
                    Effect.defaultDropDownEffect = new Effect(EffectType.GlideTopToBottom, DefaultDuration, true);
                }
                return Effect.defaultDropDownEffect;
            }
        }

        [Obfuscation(Feature="rename", Exclude=true)]
        public EffectType Type
        {
            get
            {
                return (EffectType)this.GetValue(TypeProperty);
            }
            set
            {
                this.SetValue(TypeProperty, value);
            }
        }

        [Obfuscation(Feature="rename", Exclude=true)]
        public int Duration
        {
            get
            {
                return (int)this.GetValue(DurationProperty);
            }
            set
            {
                this.SetValue(DurationProperty, value);
            }
        }

        /// <summary>
        /// Returns null for a missing effect, EffectType.None, or a Duration of 30 ms or less, and
        /// callers treat all of these as no effect. A Duration of 31 passes and becomes one frame.
        /// </summary>
        internal static Effect ValidateEffect(Effect effect)
        {
            if (effect == null)
            {
                return null;
            }
            if (effect.Type == EffectType.None)
            {
                return null;
            }
            if (effect.Duration <= 30)
            {
                return null;
            }
            return effect;
        }

        /// <summary>
        /// frameCount becomes the frame object's Duration, so the easing is measured in frames.
        /// Each listed glide and reveal type gets an EasedEffectFrame; any other value returns
        /// null.
        /// </summary>
        internal EffectFrame CreateFrame(Size size, int frameCount, bool reverse)
        {
            EffectType type = this.Type;
            switch (type)
            {
            case EffectType.GlideTopToBottom:
            case EffectType.GlideBottomToTop:
            case EffectType.GlideLeftToRight:
            case EffectType.GlideRightToLeft:
            case EffectType.GlideTopLeftToBottomRight:
            case EffectType.GlideTopRightToBottomLeft:
            case EffectType.GlideBottomLeftToTopRight:
            case EffectType.GlideBottomRightToTopLeft:
            case EffectType.RevealTopToBottom:
            case EffectType.RevealBottomToTop:
            case EffectType.RevealLeftToRight:
            case EffectType.RevealRightToLeft:
            case EffectType.RevealTopLeftToBottomRight:
            case EffectType.RevealTopRightToBottomLeft:
            case EffectType.RevealBottomLeftToTopRight:
            case EffectType.RevealBottomRightToTopLeft:
                return new EffectFrame.EasedEffectFrame(size, frameCount, type, reverse);
            }
            return null;
        }

        /// <summary>
        /// Mirrors left and right in the direction; types without a case come back unchanged.
        /// </summary>
        private static EffectType FlipTypeHorizontal(EffectType type)
        {
            switch (type)
            {
            case EffectType.GlideLeftToRight:
                return EffectType.GlideRightToLeft;

            case EffectType.GlideRightToLeft:
                return EffectType.GlideLeftToRight;

            case EffectType.GlideTopLeftToBottomRight:
                return EffectType.GlideTopRightToBottomLeft;

            case EffectType.GlideTopRightToBottomLeft:
                return EffectType.GlideTopLeftToBottomRight;

            case EffectType.GlideBottomLeftToTopRight:
                return EffectType.GlideBottomRightToTopLeft;

            case EffectType.GlideBottomRightToTopLeft:
                return EffectType.GlideBottomLeftToTopRight;

            case EffectType.RevealLeftToRight:
                return EffectType.RevealRightToLeft;

            case EffectType.RevealRightToLeft:
                return EffectType.RevealLeftToRight;

            case EffectType.RevealTopLeftToBottomRight:
                return EffectType.RevealTopRightToBottomLeft;

            case EffectType.RevealTopRightToBottomLeft:
                return EffectType.RevealTopLeftToBottomRight;

            case EffectType.RevealBottomLeftToTopRight:
                return EffectType.RevealBottomRightToTopLeft;

            case EffectType.RevealBottomRightToTopLeft:
                return EffectType.RevealBottomLeftToTopRight;
            }
            return type;
        }

        /// <summary>
        /// Swaps top-to-bottom and bottom-to-top for the straight types. Types without a case, such
        /// as the horizontal ones, come back unchanged.
        /// </summary>
        private static EffectType FlipTypeVertical(EffectType type)
        {
            switch (type)
            {
            case EffectType.GlideTopToBottom:
                return EffectType.GlideBottomToTop;

            case EffectType.GlideBottomToTop:
                return EffectType.GlideTopToBottom;

            case EffectType.GlideTopLeftToBottomRight:
                return EffectType.GlideTopRightToBottomLeft;

            case EffectType.GlideTopRightToBottomLeft:
                return EffectType.GlideTopLeftToBottomRight;

            case EffectType.GlideBottomLeftToTopRight:
                return EffectType.GlideBottomRightToTopLeft;

            case EffectType.GlideBottomRightToTopLeft:
                return EffectType.GlideBottomLeftToTopRight;

            case EffectType.RevealTopToBottom:
                return EffectType.RevealBottomToTop;

            case EffectType.RevealBottomToTop:
                return EffectType.RevealTopToBottom;

            case EffectType.RevealTopLeftToBottomRight:
                return EffectType.RevealTopRightToBottomLeft;

            case EffectType.RevealTopRightToBottomLeft:
                return EffectType.RevealTopLeftToBottomRight;

            case EffectType.RevealBottomLeftToTopRight:
                return EffectType.RevealBottomRightToTopLeft;

            case EffectType.RevealBottomRightToTopLeft:
                return EffectType.RevealBottomLeftToTopRight;
            }
            return type;
        }

        /// <summary>
        /// Freezable needs this blank instance, which cloning then fills with copied property
        /// values.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Effect();
        }

        internal Effect FlipHorizontal()
        {
            // Builds a new, unfrozen effect with the same Duration and leaves this one untouched.
            // This also works on the frozen default.
            return new Effect(FlipTypeHorizontal(this.Type), this.Duration);
        }

        internal Effect FlipVertical()
        {
            return new Effect(FlipTypeVertical(this.Type), this.Duration);
        }
    }
}
