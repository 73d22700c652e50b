//alias=c
// Callback, CallbackPanel and the ActionCallback of a control, plainest form. A callback posts the page's form in the
// background (XMLHttpRequest) with eo_cb_id = the callback's client id, {id}_param = the parameter (escaped as
// CharEscaper does) and {id}_trigger = the trigger control (App.Internal.CallbackRenderer.ParseRequest); the server
// runs the page, raises the callback's Execute event and answers <Data> (CallbackRenderer.WriteResponse): Output (the
// panel's new content, or what Execute wrote), ViewState/EventValidation, ScriptFiles (the script modules the
// output needs), the page's validators, GroupOutput (other panels of the group), ExtraData (CallbackEventArgs.Data),
// Error, Redirect - each URI-escaped. The page stays: the panel's content is replaced, the scripts of the output run,
// the modules' page scans run again (g_Scans) so that the controls rendered by the callback work.
//   eo_Callback(id, parameter[, done]) runs a callback; done(extraData, output) is called when it has been applied.
//   The modules of the controls that own an ActionCallback (TreeView, Grid, ListBox, Calendar, SpellChecker) run
//   theirs the same way: eo_Callback(callbackClientId, parameter, done).
//   A trigger (Callback.Triggers: [control UniqueID, parameter]) runs the callback instead of the postback it
//   would make: a submit button (after the page's client validation), or a __doPostBack call (link buttons,
//   AutoPostBack controls); the trigger's own postback event is posted with the callback.
// The define call's data (the callback's state slots, each at slot + 1): [0] base state ([1] client id), [4]
// ClientSideBeforeExecute, [5] ClientSideAfterExecute, [6] ClientSideAfterUpdate, [8] triggers, [9] LoadingHTML,
// [10] LoadingPanelID, [11] LoadingDialogID, [12] AutoDisableContents, [14] QueueMode.
$$D{_fx_Callback}(a){this.d=a;};
(function(){
  var callbacks={},queue=[],busy=false,hooked=false;
  $$L{_fx_Callback}.prototype.init=function(obj){
    var id=this.d[0]&&this.d[0][1]||obj.id;
    callbacks[id]={d:this.d,obj:obj};
    hook();
  };
  function text(doc,name){
    var e=doc.getElementsByTagName(name)[0];
    if(!e)return null;
    return decodeURIComponent(e.textContent).replace(/__EO_CDATA_CLOSE_TAG/g,']]>');
  }
  function field(form,name,value){
    var f=form.elements[name];
    if(f&&value!=null)f.value=value;
  }
  function handler(d,index){
    var name=d&&d[index];
    return name&&typeof(window[name])=='function'?window[name]:null;
  }
  function escape(s){
    s=s.replace(/!/g,'!0');
    var chars='&<>=';
    for(var i=0;i<chars.length;i++)s=s.split(chars.charAt(i)).join('!'+(i+1));
    return s;
  }
  // the trigger of a callback that a postback of the named control (or of a control inside the trigger) would be
  function triggerOf(name,element){
    for(var id in callbacks){
      var list=callbacks[id].d[8]||[];
      for(var i=0;i<list.length;i++){
        var t=list[i];
        if(!t||!t[0])continue;
        var container=document.getElementById(t[0].replace(/\$/g,'_'));
        if(t[0]==name||(element&&container&&container!=element&&container.contains(element)))
          return {id:id,trigger:t[0],param:t[1]||''};
      }
    }
    return null;
  }
  function hook(){
    if(hooked)return;
    var form=document.forms[0];
    if(!form)return;
    hooked=true;
    form.addEventListener('submit',function(e){
      var button=e.submitter;
      if(e.defaultPrevented||!button||!button.name)return;
      var t=triggerOf(button.name,button);
      if(!t)return;
      e.preventDefault();
      run(t.id,t.param,{trigger:t.trigger,name:button.name,value:button.value});
    });
    var postBack=window.__doPostBack;
    if(postBack)window.__doPostBack=function(target,argument){
      var t=triggerOf(target,document.getElementsByName(target)[0]||document.getElementById(target.replace(/\$/g,'_')));
      if(!t)return postBack(target,argument);
      if(form.onsubmit&&form.onsubmit()==false)return;
      run(t.id,t.param,{trigger:t.trigger,target:target,argument:argument});
    };
  }
  function runScripts(container){
    var list=container.getElementsByTagName('script');
    for(var i=0;i<list.length;i++){
      if(list[i].src){var s=document.createElement('script');s.src=list[i].src;document.body.appendChild(s);}
      else try{(0,eval)(list[i].text);}catch(e){if(window.console)console.error(e);}
    }
  }
  // loads the script modules ("alias:url|alias:url...") the page does not have yet, then calls next
  function loadModules(list,next){
    var parts=list?list.split('|'):[];
    (function load(i){
      var url;
      while(i<parts.length&&(url=parts[i].substring(parts[i].indexOf(':')+1),!url||document.querySelector('script[src="'+url+'"]')))i++;
      if(i>=parts.length){next();return;}
      var s=document.createElement('script');
      s.src=url;
      s.onload=s.onerror=function(){load(i+1);};
      document.body.appendChild(s);
    })(0);
  }
  function update(element,html){
    element.innerHTML=html.replace(/^<!--dummy-->/,'');
    runScripts(element);
  }
  function applyValidators(doc){
    var validators=text(doc,'ValidatorScript');
    if(validators==null)return;
    window.Page_Validators=(0,eval)(validators.replace(/;\s*$/,''));
    var expando=text(doc,'validatorExpandoScript');
    if(expando)(0,eval)(expando);
    if(window.ValidatorOnLoad)ValidatorOnLoad();
  }
  function run(id,parameter,how,done){
    var info=callbacks[id]||{d:[]},d=info.d;
    if(busy){
      var mode=d[14]||0;
      if(mode==1)queue.length=0;
      if(mode!=2)queue.push([id,parameter,how,done]);
      return;
    }
    parameter=parameter==null?'':String(parameter);
    var before=handler(d,4);
    if(before&&before(info.obj,parameter)===false)return;
    busy=true;
    var form=document.forms[0];
    $$G{g_States}.save();
    var data=new FormData(form);
    how=how||{};
    data.set('eo_cb_id',id);
    data.set(id+'_param',escape(parameter));
    data.set(id+'_trigger',how.trigger||'');
    data.set('__EVENTTARGET',how.target||'');
    data.set('__EVENTARGUMENT',how.argument||'');
    if(how.name)data.set(how.name,how.value||'');
    // while the callback runs: the panel's loading HTML, its loading panel / dialog, its contents disabled
    var panel=document.getElementById(id),loading=d[10]&&document.getElementById(d[10]),dialog=d[11]&&document.getElementById(d[11]);
    var disabled=[];
    if(panel&&d[12]){
      var inputs=panel.querySelectorAll('input,select,textarea,button');
      for(var k=0;k<inputs.length;k++)if(!inputs[k].disabled){inputs[k].disabled=true;disabled.push(inputs[k]);}
    }
    if(panel&&d[9])panel.innerHTML=d[9];
    if(loading)loading.style.display='';
    if(dialog&&window.eo_ShowDialog)eo_ShowDialog(d[11]);
    var finish=function(){
      for(var k=0;k<disabled.length;k++)disabled[k].disabled=false;
      if(loading)loading.style.display='none';
      if(dialog&&window.eo_CloseDialog)eo_CloseDialog(d[11]);
      busy=false;
      if(queue.length)run.apply(null,queue.shift());
    };
    var xhr=new XMLHttpRequest();
    xhr.open('POST',form.getAttribute('action')||location.href,true);
    xhr.setRequestHeader('Content-Type','application/x-www-form-urlencoded');
    xhr.onload=function(){
      var doc=xhr.responseXML||new DOMParser().parseFromString(xhr.responseText,'text/xml');
      if(!doc||!doc.getElementsByTagName('Data').length){
        finish();
        if(window.console)console.error(xhr.status+' '+xhr.responseText);
        return;
      }
      var redirect=text(doc,'Redirect');
      if(redirect){location.href=redirect;return;}
      var error=text(doc,'Error');
      if(error){finish();if(window.console)console.error(error);return;}
      loadModules(text(doc,'ScriptFiles'),function(){
        field(form,'__VIEWSTATE',text(doc,'ViewState'));
        field(form,'__EVENTVALIDATION',text(doc,'EventValidation'));
        var output=text(doc,'Output'),extra=text(doc,'ExtraData');
        if(output!=null)output=output.replace(/^<!--dummy-->/,'');
        if(output!=null){
          if(panel)update(panel,output);
          else{var holder=document.createElement('div');holder.innerHTML=output;runScripts(holder);}
        }
        var groups=doc.getElementsByTagName('GroupOutput');
        for(var i=0;i<groups.length;i++){
          var other=document.getElementById(groups[i].getAttribute('clientId'));
          if(other)update(other,decodeURIComponent(groups[i].textContent));
        }
        applyValidators(doc);
        $$G{g_Scans}.run();
        finish();
        if(panel)panel.setAttribute('data-eo-updated',String(+(panel.getAttribute('data-eo-updated')||0)+1));
        var afterUpdate=handler(d,6),after=handler(d,5);
        if(panel&&afterUpdate)afterUpdate(info.obj);
        if(after)after(info.obj,output,extra);
        if(done)done(extra,output);
      });
    };
    xhr.onerror=finish;
    xhr.send(new URLSearchParams(data).toString());
  }
  window.eo_Callback=function(id,parameter,done){run(id,parameter,null,done);};
})();
