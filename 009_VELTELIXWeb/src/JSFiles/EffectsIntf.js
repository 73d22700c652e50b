//alias=ei
// EffectsIntf, plainest form: the effect data of the define calls (App.Internal.ObjectScripter: VELTELIX.Web.Effect,
// [, Type, Duration, Steps]) and the effect it plays on an element that opens (show) or closes: the Glide... types
// (1-8) move the element in from the side they name, the Reveal... types (101-108) uncover it from that side, the
// other types fade it in; over Duration milliseconds (300 when not set). Closing plays the effect backwards. Menu.js
// plays a submenu's ExpandEffect and CollapseEffect (NavigationRenderer writes them as "type,duration").
$$D{_fx_EffectData}(a){this.d=a||[];};
$$L{_fx_EffectData}.prototype.play=function(el,show,done){
  var type=this.d[1]||0,ms=this.d[2]>0?this.d[2]:300,glide=type>=1&&type<=8,from;
  clearTimeout(el.eoEffectTimer);
  if(type<=0){if(done)done();return;}
  if(glide||(type>=101&&type<=108)){
    // the way the element moves: TopToBottom, BottomToTop, LeftToRight, RightToLeft and the four diagonals
    var m=[[0,1],[0,-1],[1,0],[-1,0],[1,1],[-1,1],[-1,-1],[1,-1]][type%100-1],g=glide?-1:1;
    var side=function(v){return v*g>0?'100%':'0';};
    from={clipPath:'inset('+side(-m[1])+' '+side(m[0])+' '+side(m[1])+' '+side(-m[0])+')',
      transform:glide?'translate('+(-m[0]*100)+'%,'+(-m[1]*100)+'%)':'translate(0,0)',opacity:'1'};
  }
  else from={clipPath:'inset(0 0 0 0)',transform:'translate(0,0)',opacity:'0'};
  var to={clipPath:'inset(0 0 0 0)',transform:'translate(0,0)',opacity:'1'},a=show?from:to,b=show?to:from,k;
  el.style.transition='';
  for(k in a)el.style[k]=a[k];
  void el.offsetWidth;
  el.style.transition='clip-path '+ms+'ms, transform '+ms+'ms, opacity '+ms+'ms';
  for(k in b)el.style[k]=b[k];
  el.eoEffectTimer=setTimeout(function(){el.style.transition='';for(k in to)el.style[k]='';if(done)done();},ms);
};
