//alias=fl
// Floater, plainest form. The server writes the floater's element hidden; the define call's data holds its anchors:
// [1]/[2] LeftAnchorID/LeftAnchorOffset, [3]/[4] Top, [5]/[6] Right, [7]/[8] Bottom, [9] ScrollMode (0 none, 1 X, 2 Y),
// [10] GlideMode (0 Auto, 1 AlwaysOff, 2 AlwaysOn). Each anchor places the floater's edge of its side at the same edge
// of the anchor element, moved inwards by the offset (as CSS left/top/right/bottom place a box in its container);
// with a left and a right anchor the floater takes the width between them (top and bottom: the height). With a scroll
// mode the floater keeps its place in the window along that axis as the page scrolls (it follows the scrolling).
// Glide: the floater glides to its new place (Effects.js) when it follows the scrolling (Auto) or on every move
// (AlwaysOn); AlwaysOff moves it at once.
$$D{_fx_Floater}(a){this.d=a;};
$$L{_fx_Floater}.prototype.init=function(obj){
  var d=this.d||[],el=obj.element;
  if(!el||el.eoFloater)return;
  el.eoFloater=1;
  function anchor(i){return d[i]?document.getElementById(d[i]):null;}
  var mode=d[9]||0,glide=d[10]||0;
  el.style.display='block';
  if(!el.style.zIndex)el.style.zIndex=1000;
  var start=el.getBoundingClientRect(),natural={x:start.left+window.pageXOffset,y:start.top+window.pageYOffset};
  // the floater's place in the page (viewport coordinates at scroll 0,0)
  function home(){
    var sx=window.pageXOffset,sy=window.pageYOffset,l=anchor(1),t=anchor(3),r=anchor(5),b=anchor(7);
    var x=null,y=null;
    if(l)x=l.getBoundingClientRect().left+(d[2]||0)+sx;
    if(r){
      var right=r.getBoundingClientRect().right-(d[6]||0)+sx;
      if(x==null)x=right-el.offsetWidth;else el.style.width=Math.max(0,right-x)+'px';
    }
    if(t)y=t.getBoundingClientRect().top+(d[4]||0)+sy;
    if(b){
      var bottom=b.getBoundingClientRect().bottom-(d[8]||0)+sy;
      if(y==null)y=bottom-el.offsetHeight;else el.style.height=Math.max(0,bottom-y)+'px';
    }
    return {x:x==null?natural.x:x,y:y==null?natural.y:y};
  }
  var placed=false;
  function place(scrolled){
    var h=home(),x=h.x-window.pageXOffset,y=h.y-window.pageYOffset;
    if(mode==1)x+=window.pageXOffset;
    if(mode==2)y+=window.pageYOffset;
    var from={left:parseFloat(el.style.left)||0,top:parseFloat(el.style.top)||0};
    $$L{_fx_Popup_MoveTo}(el,x,y);
    if(placed&&(glide==2||(glide==0&&scrolled))){
      var to={left:parseFloat(el.style.left),top:parseFloat(el.style.top)};
      el.style.left=from.left+'px';el.style.top=from.top+'px';
      $$L{_fx_Effect_Animate}(el,to,400);
    }
    placed=true;
  }
  place(false);
  if(mode)window.addEventListener('scroll',function(){place(true);});
  window.addEventListener('resize',function(){place(false);});
};
