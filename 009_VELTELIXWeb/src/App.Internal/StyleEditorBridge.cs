/*
 * Uses reflection to reach the Visual Studio Web Forms style builder. The static constructor scans
 * the assemblies already loaded for the web designer assembly, then looks up its builder service
 * type and BuildStyle method. It also notes whether an Expression Web assembly was seen.
 * EditStyleValue takes a style (an ElementStyle, or a string on an ElementStyle), finds a service
 * provider, creates the builder and calls BuildStyle. It passes one or two arguments depending on
 * the assembly's major version, then wraps the result back into the caller's type. When the
 * builder type is not found, values come back unchanged.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using VELTELIX.Web;

namespace App.Internal {
    // Helper class to use Visual Studio's Web Forms style builder service
    internal class StyleEditorBridge {
        static private Assembly webAssembly;
        static private Type builderServiceType;
        static private MethodInfo buildStyleMethod;
        static private bool isExpressionWeb;

        /// <summary>
        /// Any exception during the scan is swallowed and the fields keep their defaults, so
        /// HasBuildStyle reads false.
        /// </summary>
        static StyleEditorBridge() {
            try {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly a in assemblies) {
                    AssemblyName name = a.GetName();
                    // Lowercased so the assembly name match ignores case.
                    string sv = name.Name.ToLower();
                    if (sv == "microsoft.visualstudio.web") {
                        webAssembly = a;
                        builderServiceType = a.GetType("Microsoft.VisualStudio.Web.WebForms.WebFormsBuilderService");
                        if (builderServiceType != null) {
                            buildStyleMethod = builderServiceType.GetMethod("BuildStyle");
                        }
                        // The scan stops at the first designer assembly, so the Expression Web
                        // flag is set only if that assembly comes earlier in the list.
                        break;
                    } else if (sv == "microsoft.expression.web") {
                        isExpressionWeb = true;
                    }
                }
            } catch (Exception) {
            }
        }

        static public bool HasBuildStyle {
            get { return buildStyleMethod != null; }
        }

        static public bool IsVersion9OrNewer {
            get { return webAssembly != null && webAssembly.GetName().Version.Major >= 9; }
        }

        static public bool IsVersion11OrNewer {
            get { return webAssembly != null && webAssembly.GetName().Version.Major >= 11; }
        }

        static public bool IsExpressionWeb {
            get {
                return isExpressionWeb;
            }
        }

        /// <summary>
        /// Returns the edited value, or the original value when the builder is unavailable, the
        /// value is of an unsupported kind, or the builder returns the same text.
        /// </summary>
        static public object EditStyleValue(ITypeDescriptorContext ctx, IServiceProvider provider, object value) {
            if (builderServiceType == null)
                return value;

            string style = null;
            bool isElementStyle = false;
            if (value is ElementStyle) {
                style = ((ElementStyle)value).CssText;
                isElementStyle = true;
            } else if (!(ctx.Instance is ElementStyle)) {
                return value;
            } else if (value == null || value is string) {
                style = (string)value;
            } else {
                return value;
            }

            object builder = null;
            try {
                // un-encapsulate provider
                IServiceProvider unencapsulatedProvider = null;
                // The provider is tried in this order: the component's Site, the Site of a
                // component resolved through ITypeResolver, the PropertyFilterHost site,
                // ctx.Container, and finally the provider passed in.
                IComponent component = ctx.Instance as IComponent;
                if (component != null) {
                    IServiceProvider sitedComponentProvider = component.Site;
                    if (sitedComponentProvider != null)
                        unencapsulatedProvider = sitedComponentProvider;
                } else if (ctx.Instance is ITypeResolver) {
                    component = (IComponent)((ITypeResolver)ctx.Instance).Resolve(typeof(IComponent));
                    if (component != null) {
                        IServiceProvider sitedComponentProvider = component.Site;
                        if (sitedComponentProvider != null)
                            unencapsulatedProvider = sitedComponentProvider;
                    }
                }

                if (unencapsulatedProvider == null)
                    unencapsulatedProvider = DesignerServices.PropertyFilterHost.GetSite();

                if (unencapsulatedProvider == null) {
                    if (ctx.Container is IServiceProvider)
                        unencapsulatedProvider = (IServiceProvider)ctx.Container;
                    else
                        unencapsulatedProvider = provider;
                }

                // Create an instance of BuilderService
                builder = Activator.CreateInstance(builderServiceType, new object[] { unencapsulatedProvider });

                // Invoke BuildStyle method

                object result = null;
                // From major version 11 on, BuildStyle takes a second argument, which is passed as
                // null.
                if (IsVersion11OrNewer)
                    result = buildStyleMethod.Invoke(builder, new object[] { style, null });
                else
                    result = buildStyleMethod.Invoke(builder, new object[] { style });

                // For an ElementStyle, a changed result becomes a new ElementStyle that holds only
                // the CssText; the original CssClass is not carried over.
                if (!object.Equals(result, style)) {
                    if (isElementStyle) {
                        ElementStyle s = new ElementStyle();
                        s.CssText = result as string;
                        value = s;
                    } else {
                        value = result;
                    }
                }

                return value;
            }
            finally {
                // Runs even when CreateInstance or Invoke throws; builder is still null if
                // creation failed.
                if (builder is IDisposable)
                    ((IDisposable)builder).Dispose();
            }
        }
    }
}
