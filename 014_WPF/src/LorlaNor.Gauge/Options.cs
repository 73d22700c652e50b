/*
 * Abstract Freezable base for option objects that carry a data template, a template selector and a
 * style as dependency properties. Template and TemplateSelector may not both hold a value: a
 * change to TemplateSelector runs a shared callback that checks for the conflict and then
 * re-coerces Template. IsValueDefault gives other code one test for whether a property was really
 * set, where a value that still comes from metadata or from coercion counts as unset.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Reflection;

namespace LorlaNor.Gauge
{
    [Obfuscation(Feature = "rename", ApplyToMembers = false, Exclude = true)]
    public abstract class Options : Freezable
    {
        internal ScaleBase Scale;

        [Obfuscation(Feature = "rename", Exclude = true)]
        public DataTemplate Template
        {
            get
            {
                return (DataTemplate)GetValue(Options.TemplateProperty);
            }
            set
            {
                SetValue(Options.TemplateProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public DataTemplateSelector TemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(Options.TemplateSelectorProperty);
            }
            set
            {
                SetValue(Options.TemplateSelectorProperty, value);
            }
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public Style Style
        {
            get
            {
                return (Style)GetValue(Options.StyleProperty);
            }
            set
            {
                SetValue(Options.StyleProperty, value);
            }
        }

        /// <summary>
        /// Runs from the TemplateSelector change callback. If Template is unset or only coerced
        /// there is no conflict; otherwise any non-default selector source (local, style, binding
        /// and so on) throws. For example, Template set in XAML followed by a TemplateSelector
        /// assignment throws, while ClearValue on TemplateSelector passes because its source
        /// returns to Default.
        /// </summary>
        internal void ValidateTemplateAssignment()
        {
            ValueSource valueSource = DependencyPropertyHelper.GetValueSource(this, Options.TemplateProperty);
            if (valueSource.IsCoerced || valueSource.BaseValueSource == BaseValueSource.Default)
            {
                return;
            }
            if (DependencyPropertyHelper.GetValueSource(this, Options.TemplateSelectorProperty).BaseValueSource != BaseValueSource.Default)
            {
                throw new InvalidOperationException("You can't assign values to the 'Template' and 'TemplateSelector' properties on the same options class.");
            }
        }

        /// <summary>
        /// Coerced values count as default, so a value that coercion forced is not mistaken for one
        /// a user supplied; a value coming from a style, binding or local assignment returns false.
        /// </summary>
        internal bool IsValueDefault(DependencyProperty property)
        {
            ValueSource valueSource = DependencyPropertyHelper.GetValueSource(this, property);
            if (valueSource.IsCoerced || valueSource.BaseValueSource == BaseValueSource.Default)
            {
                return true;
            }
            return false;
        }

        protected Options()
        {
        }

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(DataTemplate), typeof(Options), new FrameworkPropertyMetadata(default(PropertyChangedCallback)));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty TemplateSelectorProperty = DependencyProperty.Register("TemplateSelector", typeof(DataTemplateSelector), typeof(Options), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, TemplateSelectorCallbacks.Instance.OnTemplateSelectorChanged));

        [Obfuscation(Feature = "rename", Exclude = true)]
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(Options), new FrameworkPropertyMetadata(default(PropertyChangedCallback)));

        /// <summary>
        /// Holds the change callback as an instance method on one shared object referenced from the
        /// TemplateSelector metadata.
        /// </summary>
        [Serializable]
        private sealed class TemplateSelectorCallbacks
        {
            public static readonly Options.TemplateSelectorCallbacks Instance = new Options.TemplateSelectorCallbacks();

            public TemplateSelectorCallbacks()
            {
            }

            internal void OnTemplateSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                // The cast holds because this callback is registered only on
                // Options.TemplateSelectorProperty.
                Options options = (Options)d;
                options.ValidateTemplateAssignment();
                // Validation comes first, so a conflicting assignment throws before Template is
                // re-evaluated.
                options.CoerceValue(Options.TemplateProperty);
            }
        }
    }
}
