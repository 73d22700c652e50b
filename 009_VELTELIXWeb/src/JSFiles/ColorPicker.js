//alias=cp
// ColorPicker, plainest form. The server (App.Internal.ColorPickerRenderer) writes the picker's button "{id}_b" and
// its popup (table "{id}", hidden) with R/G/B and web color text boxes and an OK button. A click on the button opens
// the popup; the color typed there shows on the button; OK posts it back as the control's entry of the posted
// client states ("#rrggbb", ColorPickerRenderer.ApplyPostback).
$$D{_fx_ColorPicker}(a){this.d=a;};
(function(){
  function hex(n){n=Math.max(0,Math.min(255,parseInt(n,10)||0)).toString(16);return n.length<2?'0'+n:n;}
  function ColorPicker(button,popup){
    var self=this,id=popup.id;this.id=id;this.color=null;
    var box=function(name){return document.getElementById(id+'_'+name);};
    button.style.cursor='pointer';
    button.addEventListener('click',function(){popup.style.display=popup.style.display=='none'?'':'none';});
    var fromRgb=function(){box('WebColorTextBox').value=hex(box('RTextBox').value)+hex(box('GTextBox').value)+hex(box('BTextBox').value);self.take();};
    box('RTextBox').addEventListener('input',fromRgb);box('GTextBox').addEventListener('input',fromRgb);box('BTextBox').addEventListener('input',fromRgb);
    box('WebColorTextBox').addEventListener('input',function(){self.take();});
    this.take=function(){
      var v=box('WebColorTextBox').value.replace('#','');
      if(/^[0-9a-fA-F]{6}$/.test(v)){self.color='#'+v;button.style.backgroundColor=self.color;}
    };
    $$G{g_States}.register(id,function(){return self.color==null?null:$$G{g_States}.entry(id,self.color);});
  }
  function start(){
    var list=document.querySelectorAll('[id$="_WebColorTextBox"]');
    for(var i=0;i<list.length;i++){
      var id=list[i].id.substring(0,list[i].id.length-16),button=document.getElementById(id+'_b'),popup=document.getElementById(id);
      if(button&&popup&&!popup.eoColorPicker)popup.eoColorPicker=new ColorPicker(button,popup);
    }
  }
  $$G{g_Scans}.add(start);
})();
