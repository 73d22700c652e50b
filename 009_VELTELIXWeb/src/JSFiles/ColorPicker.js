//alias=cp
// ColorPicker, plainest form. The server (App.Internal.ColorPickerRenderer) writes the picker's button "{id}_b" and
// its popup (table "{id}", hidden) with the text boxes of its ColorModel (R/G/B, H/S/B or C/M/Y/K), a web color box
// and an OK button. A click on the button opens the popup; the color typed there shows on the button; OK posts it
// back as the control's entry of the posted client states ("#rrggbb", ColorPickerRenderer.ApplyPostback).
$$D{_fx_ColorPicker}(a){this.d=a;};
(function(){
  function hex(n){n=Math.max(0,Math.min(255,Math.round(parseFloat(n)||0))).toString(16);return n.length<2?'0'+n:n;}
  // the color of the model's text boxes (ColorModel RGB: R/G/B 0-255, HSB: hue 0-360, saturation and brightness
  // 0-100, CMYK: 0-100 each) as "rrggbb"; null when the popup has none of them
  function modelColor(box){
    var v=function(name){return parseFloat(box(name).value)||0;};
    if(box('RTextBox'))return hex(v('RTextBox'))+hex(v('GTextBox'))+hex(v('BTextBox'));
    if(box('HueTextBox')){
      var h=(v('HueTextBox')%360)/60,s=v('SatTextBox')/100,b=v('BrtTextBox')/100*255,i=Math.floor(h),f=h-i;
      var p=b*(1-s),q=b*(1-s*f),t=b*(1-s*(1-f)),rgb=[[b,t,p],[q,b,p],[p,b,t],[p,q,b],[t,p,b],[b,p,q]][i%6];
      return hex(rgb[0])+hex(rgb[1])+hex(rgb[2]);
    }
    if(box('CTextBox')){
      var k=1-v('KTextBox')/100,c=function(name){return 255*(1-v(name)/100)*k;};
      return hex(c('CTextBox'))+hex(c('MTextBox'))+hex(c('YTextBox'));
    }
    return null;
  }
  function ColorPicker(button,popup){
    var self=this,id=popup.id;this.id=id;this.color=null;
    var box=function(name){return document.getElementById(id+'_'+name);};
    button.style.cursor='pointer';
    button.addEventListener('click',function(){popup.style.display=popup.style.display=='none'?'':'none';});
    var fromModel=function(){var c=modelColor(box);if(c==null)return;if(box('WebColorTextBox'))box('WebColorTextBox').value=c;self.take(c);};
    var names=['RTextBox','GTextBox','BTextBox','HueTextBox','SatTextBox','BrtTextBox','CTextBox','MTextBox','YTextBox','KTextBox'];
    for(var i=0;i<names.length;i++)if(box(names[i]))box(names[i]).addEventListener('input',fromModel);
    if(box('WebColorTextBox'))box('WebColorTextBox').addEventListener('input',function(){self.take(box('WebColorTextBox').value);});
    this.take=function(v){
      v=v.replace('#','');
      if(/^[0-9a-fA-F]{6}$/.test(v)){self.color='#'+v;button.style.backgroundColor=self.color;}
    };
    $$G{g_States}.register(id,function(){return self.color==null?null:$$G{g_States}.entry(id,self.color);});
  }
  function start(){
    var list=document.querySelectorAll('[id$="_OKButton"]');
    for(var i=0;i<list.length;i++){
      var id=list[i].id.substring(0,list[i].id.length-9),button=document.getElementById(id+'_b'),popup=document.getElementById(id);
      if(button&&popup&&!popup.eoColorPicker)popup.eoColorPicker=new ColorPicker(button,popup);
    }
  }
  $$G{g_Scans}.add(start);
})();
