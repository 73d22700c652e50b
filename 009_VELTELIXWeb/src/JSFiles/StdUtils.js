//alias=u
// StdUtils, plainest form: constructors the define calls of several controls share (their item collections).
$$D{_fx_Items}(a){this.d=a;};
// A rectangle (App.Internal.RectangleState: the paddings of an item's text or images), [, left, top, right, bottom] in pixels.
$$D{_fx_Rect_InitFromArray}(a){this.d=a;this.left=a[1];this.top=a[2];this.right=a[3];this.bottom=a[4];};
// An image button (VELTELIX.Web.ImageInfo / ImageButtonInfo: [, ImageUrl, HoverImageUrl, DownImageUrl,
// DisabledImageUrl, Width, Height]). show(element, disabled) gives the element its image (as its background) and its
// size, and false when it has no image; the pointer over the element shows the hover image, a press the down image;
// a disabled element shows the disabled image.
$$D{_fx_ImageButton}(a){this.d=a;};
$$L{_fx_ImageButton}.prototype.show=function(el,disabled){
  var d=this.d,image=function(url){if(url)el.style.backgroundImage="url('"+url+"')";};
  if(!d[1])return false;
  el.style.backgroundColor='transparent';el.style.border='0px';el.style.backgroundRepeat='repeat';
  if(d[5])el.style.width=d[5]+'px';
  if(d[6])el.style.height=d[6]+'px';
  image(disabled&&d[4]||d[1]);
  if(disabled)return true;
  el.addEventListener('mouseover',function(){image(d[2]);});
  el.addEventListener('mouseout',function(){image(d[1]);});
  el.addEventListener('mousedown',function(){image(d[3]);});
  el.addEventListener('mouseup',function(){image(d[2]||d[1]);});
  return true;
};
