/*
 * Checks for native-code permission by loading and freeing kernel32 through P/Invoke, and turns
 * any failure into an exception naming the product.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
namespace Host.Internal{internal class TrustChecker{private class NativeMethods{[DllImport("kernel32.dll",EntryPoint="LoadLibrary")
]public static extern IntPtr LoadLibrary(string fileName);[DllImport("kernel32.dll",EntryPoint="FreeLibrary")]public
static extern void FreeLibrary(IntPtr module);}private static void CheckNativeAccess(){IntPtr module=NativeMethods
.LoadLibrary("kernel32.dll");NativeMethods.FreeLibrary(module);}public static void EnsureTrust(string productName){
// The bare catch takes every exception, and the original one is not attached as inner exception.
try{CheckNativeAccess();}catch{string message=string.Format(
"Insufficient permissions to run {0}, please check whether your application's trust level is set to full."
,productName);throw new Exception(message);}}}}
