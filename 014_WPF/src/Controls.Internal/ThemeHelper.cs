/*
 * Shared helpers for the themed controls. EnsureThemeRegistered loads a string resource dictionary
 * chosen by UI culture into the application's merged dictionaries, and a stringsLoaded flag,
 * checked again under a lock on the helper type, limits this to one load. UnloadThemeDictionary
 * removes that dictionary and loads it again, so the choice follows the current culture. The
 * remaining static methods wrap common WPF chores: finding named template parts, deferring work
 * until an element is loaded, one-shot routed event handlers and listing visual children.
 * ToStringConverter turns bound values into text from markup, and DependencyPropertyListener
 * attaches change handlers to one property of one object.
 */
using VELTELIX.Base;
using LorlaNor;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;

namespace Controls.Internal
{
    [ObfuscationAttribute(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    class ThemeHelper : FrameworkElement
    {
        public const string AppearanceCategory = "Appearance";
        public const string LayoutCategory = "Layout";

        /// <summary>
        /// Relative URI of the loaded string dictionary, built in LoadStringResources and matched
        /// by UnloadThemeDictionary to find the dictionary to remove; reset to null once it is
        /// removed.
        /// </summary>
        static string stringsUri;
        /// <summary>
        /// Set only after a load completes. EnsureThemeRegistered reads it without the lock as a
        /// fast path, and LoadStringResources checks it again inside the lock.
        /// </summary>
        static bool stringsLoaded;

        public static bool IsInDesignMode()
        {
            // Asks through a fresh DependencyObject, so the answer does not depend on any
            // particular element.
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }

        public static void EnsureThemeRegistered(FrameworkElement element)
        {
            // Registration runs on every call; only the string load is skipped once it has
            // happened.
            LicenseRegistrar.Register("LorlaNor");
            if (!stringsLoaded)
            {
                LoadStringResources();
            }
            ThemeManager.Register(element);
        }

        internal static string GetUICultureName()
        {
            // Runtime.UICultureName takes priority, and the thread's current UI culture is used
            // only when it is null.
            string text = Runtime.UICultureName;
            if (text == null)
            {
                text = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            }
            return text;
        }

        static void LoadStringResources()
        {
            // Locking on the type object serialises loading and unloading. UnloadThemeDictionary
            // calls this method while already holding the same lock, which works because Monitor
            // locks are reentrant.
            lock (typeof(ThemeHelper))
            {
                // Second check under the lock, so two threads that both passed the unlocked test
                // don't insert two dictionaries.
                if (stringsLoaded)
                {
                    return;
                }
                stringsUri = "LorlaNor;component/Themes/Strings/";

                string uiCultureName = GetUICultureName();
                // A null name or one shorter than two characters falls back to en.
                if (uiCultureName == null || uiCultureName.Length < 2)
                {
                    uiCultureName = "en";
                }
                else
                {
                    // zh-CN keeps its full name, and the three Traditional Chinese regions share
                    // zh-TW. Any other name is cut to its first two letters and kept only if
                    // listed: fr-CA becomes fr, while ja-JP becomes ja, which is not listed and so
                    // becomes en.
                    switch (uiCultureName)
                    {
                        case "zh-CN":
                            {
                                break;
                            }
                        case "zh-TW":
                        case "zh-HK":
                        case "zh-MO":
                            {
                                uiCultureName = "zh-TW";
                                break;
                            }
                        default:
                            {
                                uiCultureName = uiCultureName.Substring(0, 2);
                                switch (uiCultureName)
                                {
                                    case "ar":
                                    case "fr":
                                    case "da":
                                    case "nl":
                                    case "el":
                                    case "pl":
                                    case "en":
                                    case "fi":
                                    case "de":
                                    case "he":
                                    case "hu":
                                    case "it":
                                    case "pt":
                                    case "no":
                                    case "es":
                                    case "sv":
                                        break;
                                    default:
                                        uiCultureName = "en";
                                        break;
                                }
                                break;
                            }
                    }
                }
                // For en-US this appends en.xaml to the base path.
                stringsUri = string.Format("{0}{1}.xaml", stringsUri, uiCultureName);
                // The cast assumes the loaded root element is a ResourceDictionary.
                ResourceDictionary dictionary = (ResourceDictionary)Application.LoadComponent(
                    new Uri(stringsUri, UriKind.Relative));
                if (Application.Current != null)
                {
                    // Index 0 puts these strings first in the merged list, so any later merged
                    // dictionary defining the same keys takes precedence. Without a current
                    // Application the dictionary is attached nowhere, yet the flag below is still
                    // set.
                    Application.Current.Resources.MergedDictionaries.Insert(0, dictionary);
                }
                stringsLoaded = true;
            }
        }

        /// <summary>
        /// Finds the merged dictionary whose base URI ends with stringsUri, removes it, clears the
        /// loaded state and loads again for the culture in effect now.
        /// </summary>
        internal static void UnloadThemeDictionary()
        {
            lock (typeof(ThemeHelper))
            {
                if (!stringsLoaded)
                {
                    return;
                }
                Collection<ResourceDictionary> mergedDictionaries = Application.Current.Resources.MergedDictionaries;
                for (int i = 0; i < mergedDictionaries.Count; i++)
                {
                    IUriContext uriContext = mergedDictionaries[i];
                    // Both sides are lowercased, so the match ignores case; only the first
                    // matching dictionary is removed.
                    if (uriContext.BaseUri != null && uriContext.BaseUri.AbsoluteUri != null && uriContext.BaseUri.AbsoluteUri.ToLower().EndsWith(stringsUri.ToLower()))
                    {
                        mergedDictionaries.RemoveAt(i);
                        stringsUri = null;
                        stringsLoaded = false;
                        break;
                    }
                }
                // Runs under the held lock. If no dictionary matched, stringsLoaded is still true
                // and this call returns at once.
                LoadStringResources();
            }
        }

        public static DependencyProperty GetDefaultStyleKeyProperty()
        {
            return FrameworkElement.DefaultStyleKeyProperty;
        }

        /// <summary>
        /// Copies the direct visual children into an array in VisualTreeHelper index order; a
        /// parent with no children gives an empty array.
        /// </summary>
        public static DependencyObject[] GetVisualChildren(DependencyObject parent)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            DependencyObject[] array = new DependencyObject[childrenCount];
            for (int i = 0; i < childrenCount; i++)
            {
                array[i] = VisualTreeHelper.GetChild(parent, i);
            }
            return array;
        }

        /// <summary>
        /// Builds a TemplatePartMap for just the requested name and looks the part up; a missing
        /// part goes to TemplatePartGuard.ThrowMissingPart. The cast through object throws
        /// InvalidCastException if the part found has another type.
        /// </summary>
        public static T FindRequiredElement<T>(FrameworkElement element, string partName) where T : FrameworkElement
        {
            TemplatePartMap partMap = new TemplatePartMap(element, new string[]
            {
                partName
            });
            T part = (T)((object)partMap.FindPart(partName));
            if (part == null)
            {
                TemplatePartGuard.ThrowMissingPart(partName);
            }
            return part;
        }

        /// <summary>
        /// An element that is already loaded runs the action at once. Otherwise the action runs
        /// once on the next Loaded event, and the handler detaches first so a later reload does not
        /// repeat it.
        /// </summary>
        public static void WhenLoaded(FrameworkElement element, Action action)
        {
            if (element.IsLoaded)
            {
                action();
                return;
            }
            // Declared as null first so the lambda can refer to itself when detaching.
            RoutedEventHandler handler = null;
            handler = delegate(object sender, RoutedEventArgs e)
            {
                element.Loaded -= handler;
                action();
            };
            element.Loaded += handler;
        }

        /// <summary>
        /// Same lookup as FindRequiredElement, but a missing part gives null instead of an error; a
        /// part of the wrong type still fails the cast.
        /// </summary>
        public static T FindOptionalElement<T>(FrameworkElement element, string partName) where T : FrameworkElement
        {
            TemplatePartMap partMap = new TemplatePartMap(element, new string[]
            {
                partName
            });
            T part = (T)((object)partMap.FindPart(partName));
            return part;
        }

        /// <summary>
        /// The wrapper removes itself before invoking callback, so it fires once and stays removed
        /// even if callback throws.
        /// </summary>
        public static void AddSelfRemovingHandler(UIElement element, RoutedEvent routedEvent, RoutedEventHandler callback)
        {
            RoutedEventHandler handler = null;
            handler = delegate(object sender, RoutedEventArgs e)
            {
                element.RemoveHandler(routedEvent, handler);
                callback(sender, e);
            };
            element.AddHandler(routedEvent, handler);
        }
    }

    /// <summary>
    /// Usable directly as a markup extension, and each use creates a new instance. Convert gives
    /// value.ToString(), or the empty string for null, and ConvertBack always throws
    /// NotSupportedException.
    /// </summary>
    [ObfuscationAttribute(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    class ToStringConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new ToStringConverter();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ObfuscationAttribute(Feature = "rename", Exclude = false, ApplyToMembers = true)]
    class DependencyPropertyListener
    {
        /// <summary>
        /// Watches property on target alone. If no descriptor exists for that property and
        /// ownerType, the call does nothing and raises no error.
        /// </summary>
        public static void AddValueChangedListener(DependencyProperty property, DependencyObject target, Type ownerType, EventHandler handler)
        {
            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(property, ownerType);
            if (dependencyPropertyDescriptor != null)
            {
                dependencyPropertyDescriptor.AddValueChanged(target, handler);
            }
        }
    }
}
