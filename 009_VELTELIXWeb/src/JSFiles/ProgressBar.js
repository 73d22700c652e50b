//alias=pb
// ProgressBar, plainest form. The server (App.Internal.ProgressBarAdapter) writes the bar with its indicator
// "{id}_ind" (width in percent) and, with ShowPercentage, the percentage text "{id}_pertl"/"{id}_pertr".
// eo_SetProgress(id, percent) moves the indicator (the AJAXUploader reports its upload progress through it).
$$D{_fx_ProgressBar}(a){this.d=a;};
(function(){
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
})();
