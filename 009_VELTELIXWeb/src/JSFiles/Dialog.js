//alias=dg
// Dialog and MsgBox, plainest form. The server (App.Internal.DialogRenderer) writes the dialog as a hidden table
// whose element carries its initial state, its show button and its post back target (Dialog.AddAttributesToRender);
// the header holds the close image "{id}_close". A click on the show button opens the dialog in the middle of the
// window, the close image closes it; a dialog shown by the server (Show, MsgBox.Show) opens at load. A message box
// button closes the box and posts back its command (MsgBox.RaisePostBackEvent -> ButtonClick).
$$D{_fx_Dialog}(a){this.d=a;};
(function(){
  function show(dialog){
    dialog.style.display='';
    dialog.style.position='fixed';
    dialog.style.zIndex=2000;
    dialog.style.left=Math.max(0,(window.innerWidth-dialog.offsetWidth)/2)+'px';
    dialog.style.top=Math.max(0,(window.innerHeight-dialog.offsetHeight)/2)+'px';
  }
  function hide(dialog){dialog.style.display='none';}
  window.eo_ShowDialog=function(id){var d=document.getElementById(id);if(d)show(d);};
  window.eo_CloseDialog=function(id){var d=document.getElementById(id);if(d)hide(d);};
  $$D{_fx_MsgBox_ButtonClick_Dispatcher}(e,id,index){
    var box=document.getElementById(id);
    if(!box)return;
    hide(box);
    var button=e&&(e.currentTarget||e.target);
    var target=box.getAttribute('data-eo-postback');
    if(target&&button)__doPostBack(target,button.getAttribute('data-eo-cmd')||String(index));
  };
  function init(dialog){
    var id=dialog.id;
    var close=document.getElementById(id+'_close');
    if(close)close.addEventListener('click',function(){hide(dialog);});
    var button=dialog.getAttribute('data-eo-show');
    var trigger=button?document.getElementById(button):null;
    if(trigger)trigger.addEventListener('click',function(e){e.preventDefault();show(dialog);});
    if(dialog.getAttribute('data-eo-dialog')=='1')show(dialog);
  }
  function start(){
    var list=document.querySelectorAll('[data-eo-dialog]');
    for(var i=0;i<list.length;i++)if(!list[i].eoDialog){list[i].eoDialog=1;init(list[i]);}
  }
  $$G{g_Scans}.add(start);
})();
