//alias=fo
// Flyout, plainest form. The server (TemplatedPopup.RenderBody) writes the content hidden inside the flyout's element;
// the define call's data [0] holds the TemplatedPopup state: [1] the trigger elements' ids, [2] ExpandDirection,
// [3] OffsetX, [4] OffsetY, [5] the content element's id. The content opens over a trigger when the pointer comes onto
// it (or it is clicked), placed by Popup.js, and closes when the pointer has left both the trigger and the content.
$$D{_fx_Flyout}(a){this.d=a;};
$$L{_fx_Flyout}.prototype.init=function(obj){
  var s=this.d&&this.d[0]||[],ids=s[1]||[];
  var content=document.getElementById(s[5]);
  if(!content||content.eoFlyout)return;
  content.eoFlyout=1;
  var timer=null;
  function open(e){
    clearTimeout(timer);
    $$L{_fx_Popup_Place}(content,e.currentTarget.getBoundingClientRect(),s[2],s[3],s[4]);
  }
  function close(e){
    if(e&&e.relatedTarget&&content.contains(e.relatedTarget))return;
    clearTimeout(timer);
    timer=setTimeout(function(){content.style.display='none';},300);
  }
  for(var i=0;i<ids.length;i++){
    var trigger=document.getElementById(ids[i]);
    if(!trigger)continue;
    trigger.addEventListener('mouseover',open);
    trigger.addEventListener('click',open);
    trigger.addEventListener('mouseout',close);
  }
  content.addEventListener('mouseover',function(){clearTimeout(timer);});
  content.addEventListener('mouseout',close);
};
