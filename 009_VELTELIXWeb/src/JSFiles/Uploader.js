//alias=up
// AJAXUploader, plainest form. The server (App.Internal.AjaxUploaderRenderer) writes the uploader table with a cell
// "{id}_d_{n}" per file row, the Upload button "{id}_UploadButton", the ProgressBar and the progress text "{id}_pt";
// the element carries the upload handler's URL and the upload key (AJAXUploader.AddAttributesToRender). Upload:
// "new_session" gives a session id; each file is then sent as the body of an "upload" request (AjaxUploadHandler:
// children key, session, total, file index, progress offset, chunk 0, name, length) while "get_progress" is polled
// and shown on the ProgressBar; at the end the session id ("N" + id: uploaded) is posted back as the uploader's entry
// of the client states (AjaxUploaderRenderer.ApplyPostback -> FileUploaded).
// A failed upload: the server refuses a file over MaxDataSize (define call data [23], in KB) and marks the session
// (get_progress answers Received -2; -3 cancelled, other negative values: the transfer broke off). The uploader then
// shows the error in its progress text, resets its bar, posts nothing back and calls ClientSideOnCancel (data [5]:
// "called when the upload is canceled or failed") with the uploader's client object and the message.
$$D{_fx_AJAXUploader}(a){this.d=a;};
$$D{_fx_UploaderProgressDialog}(a){this.d=a;};
(function(){
  var states=$$G{g_States},objects={};
  $$L{_fx_AJAXUploader}.prototype.init=function(obj){objects[obj.id]={d:this.d||[],obj:obj};};
  function request(handler,command,children,body,done){
    var root=states.entry('u',command,children);
    var xhr=new XMLHttpRequest();
    xhr.open(body?'POST':'GET',handler+'&uploader_data='+btoa(root),true);
    if(body)xhr.setRequestHeader('Content-Type',body.type||'application/octet-stream');
    xhr.onload=function(){done(xhr.responseXML||new DOMParser().parseFromString(xhr.responseText,'text/xml'));};
    xhr.send(body||null);
    return xhr;
  }
  function value(doc,name){var e=doc&&doc.getElementsByTagName(name)[0];return e?e.textContent:null;}
  function init(el){
    var id=el.id,handler=el.getAttribute('data-eo-handler'),key=el.getAttribute('data-eo-uploader');
    var uploaded=[],inputs=[];
    for(var n=0;;n++){
      var holder=document.getElementById(id+'_d_'+n);if(!holder)break;
      holder.style.position='static';
      var input=document.createElement('input');input.type='file';input.id=id+'_f_'+n;
      holder.appendChild(input);inputs.push(input);
    }
    var button=document.getElementById(id+'_UploadButton');
    var bar=el.querySelector('[id$="_ind"]');
    var barId=bar?bar.id.substring(0,bar.id.length-4):null;
    var text=document.getElementById(id+'_pt');
    function progress(received,total){
      if(barId&&total>0)eo_SetProgress(barId,received*100/total);
      if(text)text.textContent=received+' / '+total+' bytes';
    }
    inputs.forEach(function(input){input.addEventListener('change',function(){if(button)button.disabled=false;});});
    states.register(id,function(){return states.entry(id,uploaded.join('|'),[states.entry('e','')]);});
    if(!button)return;
    button.addEventListener('click',function(){
      var files=[];inputs.forEach(function(i){if(i.files&&i.files[0])files.push(i.files[0]);});
      if(!files.length)return;
      button.disabled=true;
      var total=0;files.forEach(function(f){total+=f.size;});
      request(handler,'new_session',[states.entry(id,key),states.entry('s','0')],null,function(doc){
        var error=value(doc,'Error');if(error){if(text)text.textContent=error;return;}
        var session=value(doc,'SessionID');
        var offset=0,index=0;
        var poll=setInterval(function(){
          request(handler,'get_progress',[states.entry(id,key),states.entry('s',session)],null,function(p){
            var r=+value(p,'Received');if(r>0)progress(r,total);
          });
        },200);
        function fail(received,file){
          clearInterval(poll);
          var info=objects[id]||{d:[]},max=info.d[23]||0;
          var message=received==-2?'Upload failed: '+file.name+' ('+file.size+' bytes) is larger than the maximum upload size of '+max+' KB.':
            received==-3?'Upload cancelled.':'Upload failed: the transfer of '+file.name+' broke off.';
          if(text)text.textContent=message;
          if(barId)eo_SetProgress(barId,0);
          button.disabled=false;
          var handler=info.d[5]&&window[info.d[5]];
          if(typeof(handler)=='function')handler(info.obj||el,message);
        }
        function next(){
          if(index>=files.length){
            clearInterval(poll);progress(total,total);
            uploaded.push('N'+session);
            var target=el.getAttribute('data-eo-postback');
            if(target)__doPostBack(target,'');
            return;
          }
          var f=files[index];
          request(handler,'upload',[states.entry(id,key),states.entry('s',session),states.entry('t',String(total)),
            states.entry('i',String(index)),states.entry('o',String(offset)),states.entry('c','0'),states.entry('n',f.name),
            states.entry('l',String(f.size))],f,function(){
            request(handler,'get_progress',[states.entry(id,key),states.entry('s',session)],null,function(p){
              var r=+value(p,'Received');
              if(r<0){fail(r,f);return;}
              offset+=f.size;index++;progress(offset,total);next();
            });
          });
        }
        next();
      });
    });
  }
  function start(){
    var list=document.querySelectorAll('[data-eo-uploader]');
    for(var i=0;i<list.length;i++)if(!list[i].eoUploader){list[i].eoUploader=1;init(list[i]);}
  }
  $$G{g_Scans}.add(start);
})();
