//alias=me
// MaskedEdit, plainest form. The server (App.Internal.MaskEditControl) writes a text box; its text goes back as
// the control's entry of the posted client states (MaskEditControl.ApplyPostback -> MaskedEdit.WriteText), where
// the segments take it and the MaskedEditValidator checks it. The box shows the text the server sends in the define
// call: the segments' texts ([1]: the segments, each with its text at [2]); a mask with nothing filled in shows empty.
$$D{_fx_MaskEditWrapper}(a){this.d=a;};
$$D{_fx_MaskEditSegmentWrapper}(a){this.d=a;};
(function(){
  $$L{_fx_MaskEditWrapper}.prototype.init=function(obj){
    var box=document.getElementById(obj.id),segments=this.d[1]&&this.d[1].d||[],text='';
    for(var i=0;i<segments.length;i++)if(segments[i]&&segments[i].d[2]!=null)text+=segments[i].d[2];
    if(box&&box.tagName=='INPUT')box.value=/[0-9A-Za-z]/.test(text)?text.replace(/\s+$/,''):'';
  };
  function start(){
    var list=document.querySelectorAll('input[type=hidden][id$="_hidden"]');
    for(var i=0;i<list.length;i++)(function(hidden){
      var id=hidden.id.substring(0,hidden.id.length-7),box=document.getElementById(id);
      if(!box||box.tagName!='INPUT'||box.eoMasked)return;
      box.eoMasked=true;
      $$G{g_States}.register(id,function(){return $$G{g_States}.entry(id,box.value);});
    })(list[i]);
  }
  $$G{g_Scans}.add(start);
})();
