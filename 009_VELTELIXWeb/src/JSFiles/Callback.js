//alias=c
// Callback and CallbackPanel, plainest form. eo_Callback(id, parameter) posts the page's form in the background
// (XMLHttpRequest) with eo_cb_id = the control's client id and {id}_param = the parameter (App.Internal.CallbackRenderer
// .ParseRequest); the server runs the control's Execute event and answers <Data>: Output (the panel's new content),
// ViewState/EventValidation, GroupOutput (other panels of the group), Error, Redirect - each URI-escaped
// (CallbackRenderer.WriteResponse). The panel's content and the page's view state are replaced; the page stays.
$$D{_fx_Callback}(a){this.d=a;};
(function(){
  function text(doc,name){
    var e=doc.getElementsByTagName(name)[0];
    if(!e)return null;
    return decodeURIComponent(e.textContent).replace(/__EO_CDATA_CLOSE_TAG/g,']]>');
  }
  function field(form,name,value){
    var f=form.elements[name];
    if(f&&value!=null)f.value=value;
  }
  function run(id,parameter,done){
    var form=document.forms[0];
    var data=new FormData(form);
    data.set('eo_cb_id',id);
    data.set(id+'_param',parameter==null?'':String(parameter));
    data.set(id+'_trigger','');
    data.set('__EVENTTARGET','');
    data.set('__EVENTARGUMENT','');
    var xhr=new XMLHttpRequest();
    xhr.open('POST',form.getAttribute('action')||location.href,true);
    xhr.setRequestHeader('Content-Type','application/x-www-form-urlencoded');
    xhr.onload=function(){
      var doc=xhr.responseXML||new DOMParser().parseFromString(xhr.responseText,'text/xml');
      var redirect=text(doc,'Redirect');
      if(redirect){location.href=redirect;return;}
      var error=text(doc,'Error');
      if(error){if(window.console)console.error(error);return;}
      var output=text(doc,'Output');
      var panel=document.getElementById(id);
      if(output!=null&&panel)panel.innerHTML=output.replace(/^<!--dummy-->/,'');
      var groups=doc.getElementsByTagName('GroupOutput');
      for(var i=0;i<groups.length;i++){
        var other=document.getElementById(groups[i].getAttribute('clientId'));
        if(other)other.innerHTML=decodeURIComponent(groups[i].textContent).replace(/^<!--dummy-->/,'');
      }
      field(form,'__VIEWSTATE',text(doc,'ViewState'));
      field(form,'__EVENTVALIDATION',text(doc,'EventValidation'));
      if(panel)panel.setAttribute('data-eo-updated',String(+(panel.getAttribute('data-eo-updated')||0)+1));
      if(done)done(text(doc,'ExtraData'));
    };
    xhr.send(new URLSearchParams(data).toString());
  }
  window.eo_Callback=run;
})();
