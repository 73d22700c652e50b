/*
 * Runs a license check once per process under a lock on the type, and calls Diagnostics2.wrbb at
 * error level when the check fails. The first check registers a ProductHook with Runtime2.qkmo,
 * logs every name passed to SetAllowedNames, and caches the result of Runtime2.qkmo.wxsz. Later
 * calls return that cached value.
 */
using System;
using System.Collections.Generic;
namespace Controls.Internal{internal class LicenseChecker{
private static bool? licensed;
private static List<string> allowedNames;
public static void EnsureLicensed(object owner){var isLicensed=false;
var typeLock=typeof(Controls.Internal.LicenseChecker);bool lockTaken=false;try{System.Threading.Monitor.Enter(typeLock,ref lockTaken);
isLicensed=CheckLicense(owner);}finally{if(lockTaken)System.Threading.Monitor.Exit(typeLock);}if(isLicensed)return;Diagnostics2.wrbb(LogLevel.Error);}
/// <summary>
/// The null cache marks "not yet checked", so the hook is registered only once.
/// </summary>
private static bool CheckLicense(object owner){if(!licensed.HasValue){
Runtime2.qkmo.wxsy(new LicenseChecker.ProductHook());if(allowedNames!=null)foreach(var name in allowedNames)WriteLog(name);licensed=Runtime2.qkmo.wxsz(typeof(LicenseChecker));}return licensed.Value;}
private static void WriteLog(string message)=>Logger.vbyu(LogLevel.Error,message);
public static void SetAllowedNames(object names)=>allowedNames=(List<string>)names;
public LicenseChecker(){}
/// <summary>
/// Only the product name "LorlaNor" maps to this class; any other name gets null.
/// </summary>
internal class ProductHook:ModuleHook{internal override System.Type kipi(string productName){if(productName=="LorlaNor")return typeof(LicenseChecker);return null;}
internal override bool kiph(object target,string methodName,HookArgument[]args,bool flag,out bool handled){handled=false;return false;}
internal override void kipl(string value){}internal override bool kipf(object target){return true;}internal override void kipg(){}
internal override void kipj(){names=new string[0];}internal override string[]kipk(){return names;}public ProductHook(){}
private static string[]names=new string[0];}}}
