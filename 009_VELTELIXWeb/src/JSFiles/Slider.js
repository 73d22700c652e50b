//alias=sdr
// Slider and RangeSlider, plainest form. The slider's element carries its range and value(s) (data-eo-*, see
// App.Internal.SliderRenderer); a click on its track moves the nearest thumb there (in steps of SmallChange). The
// value goes back as the control's entry of the posted client states: "value" or "low|high". A changed value calls
// the ClientSideOnValueChange handler (the define call's data: [0][14]) with the slider and its value ("low|high").
$$D{_fx_Slider}(a){this.d=a;};
$$D{_fx_RangeSlider}(a){this.d=a;};
(function(){
  function Slider(element,d){
    var self=this,id=element.id;
    this.handler=d&&d[0]&&d[0][14];
    this.id=id;this.min=parseFloat(element.getAttribute('data-eo-min'));this.max=parseFloat(element.getAttribute('data-eo-max'));
    this.step=parseFloat(element.getAttribute('data-eo-step'))||1;
    this.values=element.getAttribute('data-eo-values').split('|').map(parseFloat);
    this.changed=false;
    var track=document.getElementById(id+'_track');
    track.style.cursor='pointer';
    track.addEventListener('click',function(e){
      var r=track.getBoundingClientRect();
      var v=self.min+(e.clientX-r.left)/r.width*(self.max-self.min);
      v=Math.max(self.min,Math.min(self.max,Math.round((v-self.min)/self.step)*self.step+self.min));
      var k=0;
      if(self.values.length>1&&Math.abs(v-self.values[1])<Math.abs(v-self.values[0]))k=1;
      self.values[k]=v;self.values.sort(function(a,b){return a-b;});
      self.changed=true;self.show();
      var handler=self.handler&&window[self.handler];
      if(handler)handler(self,self.values.join('|'));
    });
    this.show();
    $$G{g_States}.register(id,function(){return self.changed?$$G{g_States}.entry(id,self.values.join('|')):null;});
  }
  Slider.prototype.show=function(){
    var pos=function(v,self){return ((v-self.min)/(self.max-self.min)*100)+'%';};
    for(var k=0;k<this.values.length;k++)document.getElementById(this.id+'_thumb'+k).style.left=pos(this.values[k],this);
    var sel=document.getElementById(this.id+'_selected');
    var lo=this.values.length>1?this.values[0]:this.min,hi=this.values[this.values.length-1];
    sel.style.left=pos(lo,this);sel.style.width=((hi-lo)/(this.max-this.min)*100)+'%';
    document.getElementById(this.id+'_value').textContent=this.values.join(' - ');
  };
  $$L{_fx_Slider}.prototype.init=$$L{_fx_RangeSlider}.prototype.init=function(obj){
    var element=document.getElementById(obj.id);
    if(element&&!element.eoSlider)element.eoSlider=new Slider(element,this.d);
  };
})();
