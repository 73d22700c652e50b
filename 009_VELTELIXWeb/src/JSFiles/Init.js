//alias=i
// VELTELIX.Web client runtime, plainest form: the module loader object, the licence flags and the
// define/init calls the server writes for every control (see ClientScripts.BuildDefineScript).
// Symbol markers (see App.Internal.ScriptModuleCompiler) declare and name the module's global symbols
// and local functions; the compiler gives them their short names when the module loads.
$$V{g_LicData}={};
$$V{g_RT}=$$G{g_RT}||{};
$$V{g_TheMM}={
  loaded:{},
  _fx_Loaded:function(alias){this.loaded[alias]=1;},
  _fx_Wait:function(dependency,fn){
    if(typeof(document)!='undefined'&&document.readyState=='loading'&&window.addEventListener)
      window.addEventListener('DOMContentLoaded',fn);
    else
      fn();
  }
};
$$D{_fx_DefineObject}(obj,id,type,data){
  if(!obj)obj={};
  obj.id=id;obj.type=type;obj.data=data;
  return obj;
};
$$D{_fx_InitObject}(obj,postBack,initArgs,inUpdatePanel){
  obj.postBack=postBack;obj.initArgs=initArgs;
  obj.licensed=$$G{g_LicData}[obj.id]==1;
  obj.element=obj.id&&typeof(document)!='undefined'?document.getElementById(obj.id):null;
  obj.initialized=true;
  return obj;
};
