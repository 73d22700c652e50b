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
// Client states posted back: a control registers a function returning its state entry (see
// App.Internal.StateEntry: [length]"name:value" or [length]"name!value"[count][children]); on submit
// the entries go into the hidden field __eo_obj_states as the children of the root entry "s", in base64.
$$V{g_States}={
  list:{},
  hooked:false,
  entry:function(name,value,children){
    var v=unescape(encodeURIComponent(value==null?'':String(value))).replace(/:/g,'\\col').replace(/!/g,'\\exc');
    var h=name+(children?'!':':')+v;
    var s=this.len(h.length)+h;
    if(children){s+=this.len(children.length);for(var i=0;i<children.length;i++)s+=this.len(children[i].length)+children[i];}
    return s;
  },
  len:function(n){
    if(n<128)return String.fromCharCode(n);
    return String.fromCharCode(128,(n>>>24)&255,(n>>>16)&255,(n>>>8)&255,n&255);
  },
  register:function(id,fn){
    this.list[id]=fn;
    if(this.hooked)return;
    this.hooked=true;
    var self=this;
    var form=document.forms[0];
    if(!form)return;
    var write=function(){
      var field=form.elements['__eo_obj_states'];
      if(!field){field=document.createElement('input');field.type='hidden';field.name='__eo_obj_states';form.appendChild(field);}
      var children=[];
      for(var k in self.list){var e=self.list[k]();if(e!=null)children.push(e);}
      var root=self.entry('s','',children);
      field.value=btoa(root);
    };
    form.addEventListener('submit',write);
    var submit=form.submit;
    form.submit=function(){write();submit.call(form);};
  }
};
