using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
namespace Host.Internal{internal class AssemblyInfo{private static Dictionary<string,AssemblyInfo>
cache=new Dictionary<string,AssemblyInfo>();private Assembly assembly;private AssemblyInfo(Type type){
assembly=type.Assembly;}public string AssemblyName{get{return assembly.FullName;}}public Stream
OpenDataStream(){string name=assembly.GetName().Name;Stream stream=assembly.GetManifestResourceStream
(name+".eo_data.bin");return stream;}public static AssemblyInfo ForType(Type type){lock(typeof
(AssemblyInfo)){AssemblyInfo info=null;string key=type.Assembly.FullName;if(!cache.TryGetValue(key
,out info)){info=new AssemblyInfo(type);cache[key]=info;}return info;}}}}
