//alias=rt
// Rating, plainest form. The server (App.Internal.RatingAdapter) writes a star "{id}_s{n}_0" per star (with its
// full part "{id}_s{n}_1"); a click on a star rates that many stars. The value (times 10) goes back as the
// control's entry of the posted client states (Rating.SetLevel). The define call's data (each state slot at slot + 1):
// [10] the value, [12] ClientSideOnValueChange, [13] ClientSideOnHoverValueChange (both called with the rating and
// the value), [14] AutoPostBack (a click posts the page back: Changed).
$$D{_fx_Rating}(a){this.d=a;};
(function(){
  function Rating(element,d){
    var self=this,id=element.id;this.id=id;this.value=null;
    var base=d[0];while(base&&base[0]&&typeof(base[0])=='object')base=base[0];
    function call(index,value){var handler=d[index]&&window[d[index]];if(handler)handler(self,value);}
    for(var n=0;;n++){
      var star=document.getElementById(id+'_s'+n+'_0');if(!star)break;
      star.style.cursor='pointer';
      (function(n,star){
        star.addEventListener('click',function(){
          self.value=(n+1)*10;self.show(n+1);
          call(12,n+1);
          if(d[14])__doPostBack(base&&base[3]||id,'');
        });
        star.addEventListener('mouseover',function(){call(13,n+1);});
      })(n,star);
    }
    this.count=n;
    this.show(Math.round(parseFloat(d[10]||'0')));
    $$G{g_States}.register(id,function(){return self.value==null?null:$$G{g_States}.entry(id,self.value);});
  }
  // the stars show as boxes (the built-in star images are blank placeholders here): full ones filled
  Rating.prototype.show=function(full){
    var list=document.getElementById(this.id).getElementsByTagName('ul')[0];
    if(list){list.style.margin='0';list.style.padding='0';list.style.listStyle='none';}
    for(var n=0;n<this.count;n++){
      var star=document.getElementById(this.id+'_s'+n+'_0');
      star.style.border='1px solid #c0a000';star.style.boxSizing='border-box';
      star.style.backgroundColor=n<full?'#ffcc00':'';
    }
  };
  $$L{_fx_Rating}.prototype.init=function(obj){
    var element=document.getElementById(obj.id);
    if(element&&!element.eoRating)element.eoRating=new Rating(element,this.d);
  };
})();
