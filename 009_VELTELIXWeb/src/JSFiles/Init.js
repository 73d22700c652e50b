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
  if(obj.type&&obj.type.init)obj.type.init(obj);
  return obj;
};
// Page scans: a module looks for its controls in the page once the page has loaded (add); after a callback has put
// new content into the page, the scans run again (run) so that the controls rendered by the callback come alive.
// A scan skips the elements it has seen before.
$$V{g_Scans}={
  list:[],
  add:function(fn){
    this.list.push(fn);
    if(document.readyState=='loading')document.addEventListener('DOMContentLoaded',fn);else fn();
  },
  run:function(){for(var i=0;i<this.list.length;i++)this.list[i]();}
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
    form.addEventListener('submit',function(){self.save();});
    var submit=form.submit;
    form.submit=function(){self.save();submit.call(form);};
  },
  // writes the registered states into the form (before a postback, and before a callback posts the form)
  save:function(){
    var form=document.forms[0];
    if(!form)return;
    var field=form.elements['__eo_obj_states'];
    if(!field){field=document.createElement('input');field.type='hidden';field.name='__eo_obj_states';form.appendChild(field);}
    var children=[];
    for(var k in this.list){var e=this.list[k]();if(e!=null)children.push(e);}
    field.value=btoa(this.entry('s','',children));
  }
};
// ScriptEvent: eo_TriggerServerEvent(id, name, data) posts the ScriptEvent back (its element names its UniqueID), which
// raises its server-side Command (CommandName = name, CommandArgument = data). The argument is the name and the data
// serialized as ScriptEvent.ParseData reads them ('-' null, 'N' integer, 'F' other number, 'S' text, 'A' array: count
// and elements), each 's'-escaped (CharEscaper: '!' -> "!0", 's' -> "!1") and joined by 's'.
window.eo_TriggerServerEvent=function(id,name,data){
  function esc(s){return String(s).replace(/!/g,'!0').replace(/s/g,'!1');}
  function ser(v){
    if(v==null)return '-';
    if(typeof(v)=='number')return (v%1==0?'N':'F')+v;
    if(v instanceof Array){var a=[v.length];for(var i=0;i<v.length;i++)a.push(esc(ser(v[i])));return 'A'+a.join('s');}
    return 'S'+v;
  }
  var e=document.getElementById(id);
  __doPostBack(e&&e.getAttribute('data-eo-target')||id,esc(name)+'s'+esc(ser(data)));
};
