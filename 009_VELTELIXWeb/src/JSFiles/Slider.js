//alias=sdr
// Slider and RangeSlider, plainest form. The slider's element carries its range and value(s) (data-eo-*, see
// App.Internal.SliderRenderer); a click on its track moves the nearest thumb there (in steps of SmallChange). The
// value goes back as the control's entry of the posted client states: "value" or "low|high". A changed value calls
// the ClientSideOnValueChange handler (the define call's data: [0][14]) with the slider and its value ("low|high").
// A skin's images (_fx_ImageButton, StdUtils.js) give the track, its selected part, the thumb and the buttons their look.
$$D{_fx_Slider}(a){this.d=a;};
$$D{_fx_RangeSlider}(a){this.d=a;};
(function(){
  // the skin's images (the define call's data [0]: 1 IncreaseButton, 2 DecreaseButton, 3 Track, 4 SelectedTrack,
  // 5 Thumb, each an _fx_ImageButton; 13 the disabled flag): the track, selected part and thumb show them; the
  // decrease and increase buttons stand left and right of the track and move the value by SmallChange
  function skin(self,element,d){
    var slot=function(i){return d&&d[0]&&d[0][i];},off=slot(13)==1,track=document.getElementById(self.id+'_track');
    // (the track keeps its length; the renderer lays every slider out horizontally)
    if(slot(3)&&slot(3).show(track,off)){track.style.backgroundRepeat='repeat-x';track.style.width='';}
    if(slot(4))slot(4).show(document.getElementById(self.id+'_selected'),off);
    for(var k=0;k<self.values.length;k++){
      var thumb=document.getElementById(self.id+'_thumb'+k);
      if(slot(5)&&slot(5).show(thumb,off)){
        thumb.style.marginLeft=(-(slot(5).d[5]||10)/2)+'px';
        thumb.style.top=((track.offsetHeight-thumb.offsetHeight)/2)+'px';
      }
    }
    var buttons=[[slot(2),-1,'left'],[slot(1),1,'right']];
    for(var b=0;b<2;b++)(function(image,step,side){
      if(!image)return;
      var button=document.createElement('div');
      button.style.position='absolute';button.style.cursor='pointer';
      if(!image.show(button,off))return;
      track.appendChild(button);
      var w=image.d[5]||button.offsetWidth;
      button.style[side]=(-w-2)+'px';button.style.top=((track.offsetHeight-button.offsetHeight)/2)+'px';
      track.style['margin'+(side=='left'?'Left':'Right')]=(w+4)+'px';
      button.addEventListener('click',function(e){
        e.stopPropagation();
        if(!off)self.set(step<0?0:self.values.length-1,self.values[step<0?0:self.values.length-1]+step*self.step);
      });
    })(buttons[b][0],buttons[b][1],buttons[b][2]);
    return off;
  }
  function Slider(element,d){
    var self=this,id=element.id;
    this.handler=d&&d[0]&&d[0][14];
    this.id=id;this.min=parseFloat(element.getAttribute('data-eo-min'));this.max=parseFloat(element.getAttribute('data-eo-max'));
    this.step=parseFloat(element.getAttribute('data-eo-step'))||1;
    this.values=element.getAttribute('data-eo-values').split('|').map(parseFloat);
    this.changed=false;
    var track=document.getElementById(id+'_track');
    track.style.cursor='pointer';
    var off=skin(this,element,d);
    track.addEventListener('click',function(e){
      if(off)return;
      var r=track.getBoundingClientRect();
      var v=self.min+(e.clientX-r.left)/r.width*(self.max-self.min);
      var k=0;
      if(self.values.length>1&&Math.abs(v-self.values[1])<Math.abs(v-self.values[0]))k=1;
      self.set(k,v);
    });
    this.show();
    $$G{g_States}.register(id,function(){return self.changed?$$G{g_States}.entry(id,self.values.join('|')):null;});
  }
  // moves thumb k to the value v (in steps of SmallChange, within the range) and calls the ClientSideOnValueChange handler
  Slider.prototype.set=function(k,v){
    v=Math.max(this.min,Math.min(this.max,Math.round((v-this.min)/this.step)*this.step+this.min));
    this.values[k]=v;this.values.sort(function(a,b){return a-b;});
    this.changed=true;this.show();
    var handler=this.handler&&window[this.handler];
    if(handler)handler(this,this.values.join('|'));
  };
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
