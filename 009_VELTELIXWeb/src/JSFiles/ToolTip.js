//alias=tp
// ToolTip, plainest form. The server writes the tool tip's content hidden, after a marker naming the tool tip's
// element and its trigger elements (ToolTip.RenderBody). While the mouse is over a trigger the content shows
// under it; it hides when the mouse leaves.
$$D{_fx_ToolTip}(a){this.d=a;};
(function(){
  function init(marker){
    var tip=document.getElementById(marker.getAttribute('data-eo-tooltip'));
    if(!tip)return;
    var content=tip.firstElementChild;
    var ids=(marker.getAttribute('data-eo-trigger')||'').split(',');
    for(var i=0;i<ids.length;i++){
      var trigger=document.getElementById(ids[i]);if(!trigger)continue;
      trigger.addEventListener('mouseover',function(e){
        var r=e.currentTarget.getBoundingClientRect();
        tip.style.position='absolute';
        tip.style.left=(r.left+window.pageXOffset)+'px';
        tip.style.top=(r.bottom+window.pageYOffset+2)+'px';
        tip.style.zIndex=1000;
        content.style.display='block';
      });
      trigger.addEventListener('mouseout',function(){content.style.display='none';});
    }
  }
  function start(){
    var list=document.querySelectorAll('[data-eo-tooltip]');
    for(var i=0;i<list.length;i++)if(!list[i].eoToolTip){list[i].eoToolTip=1;init(list[i]);}
  }
  $$G{g_Scans}.add(start);
})();
