//alias=pb
// ProgressBar, plainest form. The server (App.Internal.ProgressBarAdapter) writes the bar with its indicator
// "{id}_ind" (width in percent) and, with ShowPercentage, the percentage text "{id}_pertl"/"{id}_pertr".
// eo_SetProgress(id, percent) moves the indicator (the AJAXUploader reports its upload progress through it).
// Server task: the define call's data holds the bar's client slots, each at slot + 1: [3] Maximum, [4] Minimum,
// [7] StartTaskButton, [8] StopTaskButton, [9] ClientSideOnValueChanged, [10] ClientSideOnTaskDone, [11]
// CausesValidation (0: off). A click on the start button posts the form back to the bar into its hidden frame
// "{id}_frame" (ProgressBar.RaisePostBackEvent -> RunTask); while RunTask runs, each UpdateProgress streams a script
// into the frame that calls _fx_eo_ProgressBar_Update(form, id, taskId, value, extraData) here (value null: the task
// is done). The stop button asks the "pbtask" handler (the frame's URL + "&taskId=") to stop the task
// (ProgressTaskEventArgs.IsStopped).
$$D{_fx_ProgressBar}(a){this.d=a;};
(function(){
  var bars={};
  window.eo_SetProgress=function(id,percent){
    percent=Math.max(0,Math.min(100,Math.round(percent)));
    var ind=document.getElementById(id+'_ind');
    if(ind){ind.style.width=percent+'%';ind.setAttribute('data-eo-value',String(percent));}
    var l=document.getElementById(id+'_pertl'),r=document.getElementById(id+'_pertr');
    if(l)l.textContent=percent+'%';
    if(r)r.textContent=percent+'%';
    var t=document.getElementById(id+'_perl');
    if(t)t.style.clip='rect(0px '+percent+'% 100% 0px)';
  };
  function handler(name){return name&&typeof(window[name])=='function'?window[name]:null;}
  $$L{_fx_ProgressBar}.prototype.init=function(obj){
    var d=this.d||[],id=obj.id,bar={d:d,obj:obj,task:null};
    var start=d[7]&&document.getElementById(d[7]),stop=d[8]&&document.getElementById(d[8]);
    var frame=document.getElementById(id+'_frame');
    if(bars[id]&&bars[id].start==start)return;
    bars[id]=bar;bar.start=start;
    obj.getValue=function(){return bar.value;};
    if(start&&frame)start.addEventListener('click',function(e){
      e.preventDefault();
      if(d[11]!==0&&typeof(Page_ClientValidate)=='function'&&!Page_ClientValidate())return;
      var form=document.forms[0],target=form.target,base=d[0];
      while(base&&Array.isArray(base[0]))base=base[0];
      form.target=frame.name;
      __doPostBack(base&&base[3]||id,'');
      form.target=target;
    });
    if(stop&&frame)stop.addEventListener('click',function(e){
      e.preventDefault();
      if(!bar.task)return;
      var x=new XMLHttpRequest();
      x.open('GET',frame.getAttribute('src')+'&taskId='+bar.task,true);
      x.send();
    });
  };
  $$D{_fx_eo_ProgressBar_Update}(form,id,task,value,data){
    var bar=bars[id];
    if(!bar)return;
    var d=bar.d,min=d[4]||0,max=d[3]==null?100:d[3];
    if(value==null){
      bar.task=null;
      var done=handler(d[10]);
      if(done)done(bar.obj,bar.data);
      return;
    }
    bar.task=task;bar.value=value;bar.data=data;
    eo_SetProgress(id,(value-min)*100/(max-min));
    var changed=handler(d[9]);
    if(changed)changed(bar.obj,data);
  };
})();
