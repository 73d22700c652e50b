using System;
using VELTELIX;
using VELTELIX.Base;
namespace Host.Internal{internal class TypeScanner:BaseLoader{private Type[]types;public TypeScanner(ProcessKind
kind,params Type[]types):base(kind){this.types=types;}public void Scan(string target,string
filter=null){Scan(types,target,filter);}}}
