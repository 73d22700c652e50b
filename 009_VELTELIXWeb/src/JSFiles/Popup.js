//alias=pop
// Popup, plainest form: shows an element as a popup placed against an anchor (a trigger element or a rectangle).
//   _fx_Popup_Place(element, rect, direction, offsetX, offsetY) shows the element (absolute, above the page) beside the
//   rectangle (viewport coordinates, e.g. getBoundingClientRect()) in the ExpandDirection given: 0 Auto (below, to the
//   right; above / to the left where the window has no room), 1 TopLeft, 2 BottomLeft, 3 Top, 4 Bottom, 5 TopRight,
//   6 BottomRight, 7 All (centred over the rectangle); then moves it by the offsets.
//   _fx_Popup_MoveTo(element, x, y) puts an absolute element at the viewport point (x, y), whatever its offset parent.
$$D{_fx_Popup_MoveTo}(el,x,y){
  el.style.position='absolute';
  el.style.left='0px';el.style.top='0px';
  var o=el.getBoundingClientRect();
  el.style.left=Math.round(x-o.left)+'px';
  el.style.top=Math.round(y-o.top)+'px';
};
$$D{_fx_Popup_Place}(el,r,direction,offsetX,offsetY){
  el.style.display='block';
  el.style.position='absolute';
  if(!el.style.zIndex)el.style.zIndex=2000;
  var w=el.offsetWidth,h=el.offsetHeight,x,y;
  var below=r.bottom,above=r.top-h,right=r.left,left=r.right-w,centre=r.left+(r.width-w)/2;
  switch(direction||0){
    case 1:x=left;y=above;break;
    case 2:x=left;y=below;break;
    case 3:x=centre;y=above;break;
    case 4:x=centre;y=below;break;
    case 5:x=right;y=above;break;
    case 6:x=right;y=below;break;
    case 7:x=centre;y=r.top+(r.height-h)/2;break;
    default:
      x=right+w>window.innerWidth&&left>=0?left:right;
      y=below+h>window.innerHeight&&above>=0?above:below;
  }
  $$L{_fx_Popup_MoveTo}(el,x+(offsetX||0),y+(offsetY||0));
};
