using System;
using System.Security.Cryptography;
namespace Host.Internal{internal class EngineSelector{private static bool?useLegacyEngine;public static
bool UseLegacyEngine{get{if(useLegacyEngine.HasValue){return useLegacyEngine.Value;}lock(typeof(EngineSelector)){string commandLine=
System.Environment.CommandLine;if(commandLine.IndexOf("--use-legacy-engine")>=0||System.
Environment.GetEnvironmentVariable("use-legacy-engine")=="1"){useLegacyEngine=true;}else{useLegacyEngine
=false;}return useLegacyEngine.Value;}}}}}
