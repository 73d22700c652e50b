//alias=rt
// Rating, plainest form. The server (App.Internal.RatingAdapter) writes a star "{id}_s{n}_0" per star (with its
// full part "{id}_s{n}_1"); a click on a star rates that many stars. The value (times 10) goes back as the
// control's entry of the posted client states (Rating.SetLevel).
$$D{_fx_Rating}(a){this.d=a;};
(function(){
  function Rating(element){
    var self=this,id=element.id;this.id=id;this.value=null;
    for(var n=0;;n++){
      var star=document.getElementById(id+'_s'+n+'_0');if(!star)break;
      star.style.cursor='pointer';
      (function(n,star){star.addEventListener('click',function(){self.value=(n+1)*10;self.show(n+1);});})(n,star);
    }
    this.count=n;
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
  function start(){
    var list=document.querySelectorAll('div[id$="_s0_0"]');
    for(var i=0;i<list.length;i++){
      var id=list[i].id.substring(0,list[i].id.length-5),element=document.getElementById(id);
      if(element&&!element.eoRating){element.eoRating=new Rating(element);element.eoRating.show(0);}
    }
  }
  $$G{g_Scans}.add(start);
})();
