/*
 * Reflection and COM helpers that find types and assemblies among those loaded in the current
 * AppDomain and read, write or call members by name. FindType and CastTo keep process-wide caches
 * guarded by a lock on the ReflectionHelper type. GetGlobalService resolves the Shell Package type
 * through FindType, calls its static GetGlobalService, then converts the result with CastTo.
 * GetComponentModel feeds it the component-model types the same way. GetComTypeName reads a COM
 * object's IDispatch type information.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections.Generic;

namespace Host.Internal {
    internal class ReflectionHelper {
        /// <summary>
        /// Stores successful lookups only, so a name that was not found is searched again on every
        /// call.
        /// </summary>
        static Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        public static Type FindType(string typeName) {
            lock (typeof(ReflectionHelper)) {
                Type cached;
                if (typeCache.TryGetValue(typeName, out cached)) return cached;
            }

            // The lock is released during the scan, so two threads can search for the same name at
            // once, and both then store the same entry. The first assembly in load order that
            // defines the name wins.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies) {
                var type = assembly.GetType(typeName);
                if (type != null) {
                    lock (typeof(ReflectionHelper)) {
                        typeCache[typeName] = type;
                    }

                    return type;
                }
            }

            return null;
        }

        static object GenericCast<T>(object obj) {
            return (T)obj;
        }

        /// <summary>
        /// Holds one closed GenericCast&lt;T&gt; per target type, so MakeGenericMethod runs once
        /// per type.
        /// </summary>
        static Dictionary<Type, MethodInfo> castMethodCache = new Dictionary<Type, MethodInfo>();

        public static object CastTo(object value, Type targetType) {
            MethodInfo method = null;
            lock (typeof(ReflectionHelper)) castMethodCache.TryGetValue(targetType, out method);
            if (method == null) {
                method = typeof(ReflectionHelper).GetMethod("GenericCast", BindingFlags.NonPublic | BindingFlags.Static);
                method = method.MakeGenericMethod(targetType);
                lock (typeof(ReflectionHelper)) castMethodCache[targetType] = method;
            }

            // The cast runs as (T)obj, so boxed values need an exact type. CastTo(5, typeof(long))
            // fails because a boxed int cannot unbox as long, and null fails for a non-nullable
            // value type. Invoke reports these as TargetInvocationException.
            return method.Invoke(null, new object[] { value });
        }

        /// <summary>
        /// Turns any failure of CastTo into null, so a null result cannot tell a failed cast from a
        /// null input.
        /// </summary>
        public static object TryCastTo(object value, Type targetType) {
            try {
                return CastTo(value, targetType);
            } catch {
                return null;
            }
        }

        /// <summary>
        /// A null target yields null without any reflection. The caller's flags are combined with
        /// GetProperty, and a missing property still throws from InvokeMember.
        /// </summary>
        public static object GetPropertyValue(object target, BindingFlags flags, string propertyName) {
            if ((target == null ? false : true) == false) return null;
            Type type = target.GetType();
            return type.InvokeMember(propertyName, BindingFlags.GetProperty | flags, null, target, null);
        }

        public static void SetPropertyValue(object target, BindingFlags flags, string propertyName, object value) {
            if ((target == null ? false : true) == false) return;
            Type type = target.GetType();
            type.InvokeMember(propertyName, BindingFlags.SetProperty | flags, null, target, new object[] { value });
        }

        public static object GetPropertyValue(object target, string propertyName) {
            return GetPropertyValue(target, BindingFlags.Default, propertyName);
        }

        public static void SetPropertyValue(object target, string propertyName, object value) {
            SetPropertyValue(target, BindingFlags.Default, propertyName, value);
        }

        /// <summary>
        /// Unlike the property helpers, this has no null check, so a null target throws. Only
        /// public instance methods are searched.
        /// </summary>
        public static object InvokeMethod(object target, string methodName, object[] args) {
            Type type = target.GetType();
            return type.InvokeMember(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, target, args);
        }

        /// <summary>
        /// Lets an as-cast query a COM object for IDispatch. The methods must stay in IDispatch
        /// vtable order because they are called by slot.
        /// </summary>
        [ComImportAttribute()]
        [GuidAttribute("00020400-0000-0000-C000-000000000046")]
        [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDispatchNative {
            [PreserveSigAttribute]
            int GetTypeInfoCount(out int pctinfo);

            [PreserveSigAttribute]
            int GetTypeInfo([MarshalAs(UnmanagedType.U4)] int iTInfo, [MarshalAs(UnmanagedType.U4)] int lcid, out System.Runtime.InteropServices.ComTypes.ITypeInfo ppTInfo);

            [PreserveSigAttribute]
            int GetIDsOfNames(ref Guid riid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] rgsNames, int cNames, int lcid, [MarshalAs(UnmanagedType.LPArray)] int[] rgDispId);

            [PreserveSigAttribute]
            int Invoke(int dispIdMember, ref Guid riid, uint lcid, ushort wFlags, ref System.Runtime.InteropServices.ComTypes.DISPPARAMS pDispParams, out object pVarResult, ref System.Runtime.InteropServices.ComTypes.EXCEPINFO pExcepInfo, IntPtr[] pArgErr);
        }

        public static object GetGlobalService(Type serviceType, Type finalType) {
            // If the Shell assembly is not loaded, FindType returns null and the next call throws
            // NullReferenceException.
            Type pkg_type = FindType("Microsoft.VisualStudio.Shell.Package");
            var service = pkg_type.InvokeMember("GetGlobalService",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                null, null, new object[] { serviceType });
            return CastTo(service, finalType);
        }

        public static object GetComponentModel() {
            Type model_type = FindType("Microsoft.VisualStudio.ComponentModelHost.SComponentModel");
            Type model_type_1 = FindType("Microsoft.VisualStudio.ComponentModelHost.IComponentModel");
            return GetGlobalService(model_type, model_type_1);
        }

        public static string GetComTypeName(object obj) {
            // Managed objects and COM objects without IDispatch give null here and an empty name.
            IDispatchNative dispatch = obj as IDispatchNative;
            if ((dispatch == null ? false : true) == false) return string.Empty;
            System.Runtime.InteropServices.ComTypes.ITypeInfo typeInfo = null;
            try {
                // The HRESULT is ignored. A null typeInfo makes GetDocumentation throw below,
                // which is also reported as an empty name.
                int hr = dispatch.GetTypeInfo(0, 0, out typeInfo);
            } catch {
                return string.Empty;
            }

            int dwHelpContext;
            string name = "";
            string docString, helpFile;
            try {
                typeInfo.GetDocumentation(-1, out name, out docString, out dwHelpContext, out helpFile);
            } catch {
                return string.Empty;
            }

            return name;
        }

        public static Assembly FindAssemblyByName(string name) {
            Assembly[] all_assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < all_assemblies.Length; i++) {
                Assembly assembly = all_assemblies[i];
                AssemblyName full_name = assembly.GetName();
                // Matches the simple name only, case-sensitively, ignoring version and culture.
                // The first loaded match is returned.
                if (full_name.Name == name) return assembly;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the MVC Core assembly has not been loaded into this AppDomain.
        /// </summary>
        public static Assembly GetMvcCoreAssembly() {
            return FindAssemblyByName("Microsoft.AspNetCore.Mvc.Core");
        }
    }
}
