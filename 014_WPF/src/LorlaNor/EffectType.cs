using System.Reflection;
using System.Windows;
using System.Resources;

namespace LorlaNor {
    /// <summary>
    /// Specifies the types of reveal and glide effects.
    /// </summary>
    [Obfuscation(Feature="rename",ApplyToMembers=false)]
    public enum EffectType {
        None,
        /// <summary>
        /// Glide from top to bottom.
        /// </summary>
        GlideTopToBottom,
        /// <summary>
        /// Glide from bottom to top.
        /// </summary>
        GlideBottomToTop,
        /// <summary>
        /// Glide from left to right.
        /// </summary>
        GlideLeftToRight,
        /// <summary>
        /// Glide from right to left.
        /// </summary>
        GlideRightToLeft,
        /// <summary>
        /// Glide from top left corner to the bottom right corder.
        /// </summary>
        GlideTopLeftToBottomRight,
        /// <summary>
        /// Glide from top right corner to the bottom left corder.
        /// </summary>
        GlideTopRightToBottomLeft,
        /// <summary>
        /// Glide from bottom right corner to the top left corder.
        /// </summary>
        GlideBottomRightToTopLeft,
        /// <summary>
        /// Glide from bottom left corner to the top right corder.
        /// </summary>
        GlideBottomLeftToTopRight,
        /// <summary>
        /// Reveals from top to bottom.
        /// </summary>
        RevealTopToBottom,
        /// <summary>
        /// Reveals from bottom to top.
        /// </summary>
        RevealBottomToTop,
        /// <summary>
        /// Reveals from left to right.
        /// </summary>
        RevealLeftToRight,
        /// <summary>
        /// Reveals from right to left.
        /// </summary>
        RevealRightToLeft,
        /// <summary>
        /// Reveals from top left corner to the bottom right corder.
        /// </summary>
        RevealTopLeftToBottomRight,
        /// <summary>
        /// Reveals from top right corner to the bottom left corder.
        /// </summary>
        RevealTopRightToBottomLeft,
        /// <summary>
        /// Reveals from bottom right corner to the top left corder.
        /// </summary>
        RevealBottomRightToTopLeft,
        /// <summary>
        /// Reveals from bottom left corner to the top right corder.
        /// </summary>
        RevealBottomLeftToTopRight,
    }
}
