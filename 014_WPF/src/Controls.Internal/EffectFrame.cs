/*
 * Computes the geometry for each frame of a show/hide animation. For a frame index it returns a
 * translation, a clip rectangle and a margin that together slide the content out of its own
 * bounds, or into them when reversed. The base class stores the size, frame count, effect type and
 * direction. Its constructor is private, so only nested types can derive, and EasedEffectFrame is
 * the one shown. Each GetFrame call is computed from the index alone, with no state carried
 * between calls.
 */
namespace Controls.Internal
{
    using LorlaNor;
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;

    internal abstract class EffectFrame
    {
        private Size size;
        /// <summary>
        /// Counts frames, not milliseconds: Effect.CreateFrame passes its frameCount here, and the
        /// easing curve is measured against it.
        /// </summary>
        private int duration;
        private EffectType effect;
        /// <summary>
        /// When true, frame 0 shows nothing and the final frame shows everything. The visibility
        /// controller passes true when expanding.
        /// </summary>
        private bool isReversed;

        private EffectFrame(Size size, int duration, EffectType effect, bool isReversed)
        {
            this.size = size;
            this.duration = duration;
            this.effect = effect;
            this.isReversed = isReversed;
        }

        /// <summary>
        /// Fills all three outputs for one frame index. The transform comes back null when the
        /// effect type gets no translation.
        /// </summary>
        public abstract void GetFrame(int frame, out Transform transform, out Geometry clip, out Thickness margin);

        protected Size Size
        {
            get
            {
                return this.size;
            }
        }

        public int Duration
        {
            get
            {
                return this.duration;
            }
        }

        public EffectType Effect
        {
            get
            {
                return this.effect;
            }
        }

        public bool IsReversed
        {
            get
            {
                return this.isReversed;
            }
        }

        [Obfuscation(Feature="rename", Exclude=false, ApplyToMembers=true)]
        internal class EasedEffectFrame : EffectFrame
        {
            public EasedEffectFrame(Size size, int duration, EffectType effect, bool isReversed) : base(size, duration, effect, isReversed)
            {
            }

            public override void GetFrame(int frame, out Transform transform, out Geometry clip, out Thickness margin)
            {
                // Effect values whose integer value is below 9 take the glide path, with a cubic
                // curve and a translate transform. All other values get a square curve and only
                // the clip and margin.
                bool isGlide = (int)this.Effect < 9;
                int exponent = isGlide ? 3 : 2;
                // Ease-out progress runs from 0 at frame 0 to 1 at frame Duration. With D = 10 and
                // f = 5, the cubic curve gives 1 - 125/1000 = 0.875 and the square curve gives 1 -
                // 25/100 = 0.75, so most of the motion happens early.
                double progress = 1 - (System.Math.Pow(this.Duration - frame, exponent) / System.Math.Pow(Duration, exponent));
                double width = this.Size.Width * progress;
                double height = this.Size.Height * progress;
                transform = null;
                clip = null;
                margin = default(Thickness);
                // These defaults describe the untouched element: no offset, a full-size clip and
                // zero margin. Types with no case in the switch keep them.
                double offsetX = 0.0;
                double offsetY = 0.0;
                double clipLeft = 0.0;
                double clipTop = 0.0;
                double clipRight = this.Size.Width;
                double clipBottom = this.Size.Height;
                double marginLeft = 0.0;
                double marginTop = 0.0;
                double marginRight = 0.0;
                double marginBottom = 0.0;
                switch (this.Effect)
                {
                // Reversing measures the distance from the other end, so an expand starts fully
                // hidden. The content moves up by the distance, the clip starts at that distance,
                // and a negative bottom margin shrinks the layout slot. Example: height 200, frame
                // 5 of 10, not reversed: distance 175, clip top 175 and height 25, translate -175,
                // bottom margin -175.
                case EffectType.GlideTopToBottom:
                    offsetX = 0.0;
                    offsetY = this.IsReversed ? this.Size.Height - height : height;
                    clipTop = offsetY;
                    offsetY = -offsetY;
                    marginBottom = offsetY;
                    break;

                // This mirrors the case above. The content moves down, the clip keeps a top strip
                // of height Size.Height - distance, and a negative top margin shrinks the slot.
                case EffectType.GlideBottomToTop:
                    offsetX = 0.0;
                    offsetY = this.IsReversed ? this.Size.Height - height : height;
                    clipBottom = this.Size.Height - offsetY;
                    marginTop = -offsetY;
                    break;

                case EffectType.GlideLeftToRight:
                    offsetX = this.IsReversed ? this.Size.Width - width : width;
                    offsetY = 0.0;
                    clipLeft = offsetX;
                    offsetX = -offsetX;
                    marginRight = offsetX;
                    break;

                case EffectType.GlideRightToLeft:
                    offsetX = this.IsReversed ? this.Size.Width - width : width;
                    offsetY = 0.0;
                    clipRight = this.Size.Width - offsetX;
                    marginLeft = -offsetX;
                    break;

                // Diagonal cases clip each axis at the edge the content moves across. They set no
                // margin, so the layout slot keeps its full size.
                case EffectType.GlideTopLeftToBottomRight:
                    offsetX = this.IsReversed ? this.Size.Width - width : width;
                    offsetY = this.IsReversed ? this.Size.Height - height : height;
                    clipTop = offsetY;
                    offsetY = -offsetY;
                    clipLeft = offsetX;
                    offsetX = -offsetX;
                    break;

                case EffectType.GlideTopRightToBottomLeft:
                    offsetX = this.IsReversed ? this.Size.Width - width : width;
                    offsetY = this.IsReversed ? this.Size.Height - height : height;
                    clipTop = offsetY;
                    offsetY = -offsetY;
                    clipRight = this.Size.Width - offsetX;
                    break;

                case EffectType.GlideBottomRightToTopLeft:
                    offsetX = this.IsReversed ? this.Size.Width - width : width;
                    offsetY = this.IsReversed ? this.Size.Height - height : height;
                    clipBottom = this.Size.Height - offsetY;
                    clipRight = this.Size.Width - offsetX;
                    break;

                case EffectType.GlideBottomLeftToTopRight:
                    offsetX = this.IsReversed ? this.Size.Width - width : width;
                    offsetY = this.IsReversed ? this.Size.Height - height : height;
                    clipBottom = this.Size.Height - offsetY;
                    clipLeft = offsetX;
                    offsetX = -offsetX;
                    break;
                }
                if (isGlide)
                {
                    transform = new TranslateTransform(offsetX, offsetY);
                }
                // These clamps keep the clip width and height non-negative, because Rect throws
                // ArgumentException for negative sizes.
                if (clipLeft > clipRight)
                {
                    clipLeft = clipRight;
                }
                if (clipTop > clipBottom)
                {
                    clipTop = clipBottom;
                }
                clip = new RectangleGeometry(new Rect(clipLeft, clipTop, clipRight - clipLeft, clipBottom - clipTop));
                margin = new Thickness(marginLeft, marginTop, marginRight, marginBottom);
            }
        }
    }
}
