//alias=el
// EditableLabel, plainest form. The label's element carries its text (data-eo-value, EditableLabel.AddAttributesToRender);
// a click turns it into a text box, Enter or leaving the box takes the new text. The text goes back as the
// control's entry of the posted client states, child "v" (EditableLabelRenderer.ApplyPostback).
$$D{_fx_EditableLabelWrapper}(a){this.d=a;};
(function(){
  function EditableLabel(element){
    var self=this,id=element.id;this.value=element.getAttribute('data-eo-value');
    element.textContent=this.value;element.style.cursor='text';element.style.minHeight='1em';
    element.addEventListener('click',function(){
      if(element.firstChild&&element.firstChild.tagName=='INPUT')return;
      var box=document.createElement('input');box.type='text';box.value=self.value;box.id=id+'_edit';
      element.textContent='';element.appendChild(box);box.focus();
      var done=function(){if(box.parentNode!==element)return;self.value=box.value;element.textContent=self.value;};
      box.addEventListener('keydown',function(e){if(e.key=='Enter'){e.preventDefault();done();}});
      box.addEventListener('blur',done);
    });
    // a text box still open when the page posts back gives its text too
    $$G{g_States}.register(id,function(){
      var box=document.getElementById(id+'_edit');if(box)self.value=box.value;
      var st=$$G{g_States};return st.entry(id,'',[st.entry('v',self.value)]);
    });
  }
  function start(){
    var list=document.querySelectorAll('[data-eo-value]');
    for(var i=0;i<list.length;i++)if(!list[i].eoLabel)list[i].eoLabel=new EditableLabel(list[i]);
  }
  $$G{g_Scans}.add(start);
})();
