//alias=sd
// Slide, plainest form. The server (App.Internal.SlideRenderer) writes the big items in the table "{id}_itemTableB"
// (one more than the items: the first again), the small items "{id}_si{n}" in the table "{id}_itemTableS" (the first
// VisibleSmallItemCount again at the end), the arrows "{id}_left"/"{id}_right" and the item number "{id}_text"; both
// tables start at FirstItemIndex. The define call's data holds the Slide's client slots, each at slot + 1: [1]/[3] big /
// small item width, [5] item count, [6] VisibleSmallItemCount, [7]/[8] small item (hover) class, [9]/[10] item number
// formats, [12] AutoStart, [13] AutoLoop, [14] Interval, [15] FirstItemIndex, [16] AutoPostBack, [17] ClientSideOnScroll.
// The arrows scroll one item, a click on a small item scrolls to it, AutoStart scrolls every Interval (past the last
// item only with AutoLoop). After a scroll the first item index is the Slide's client state (SlideRenderer.ApplyPostback
// -> FirstItemIndex), ClientSideOnScroll(slide, index) is called and, with AutoPostBack, the page posts back "scroll"
// (Slide.RaisePostBackEvent -> Scroll).
$$D{_fx_Slide}(a){this.d=a;};
$$L{_fx_Slide}.prototype.init=function(obj){
  var d=this.d||[],id=obj.id;
  function $(s){return document.getElementById(id+s);}
  var big=$('_itemTableB'),small=$('_itemTableS'),text=$('_text');
  var marker=big||small;
  if(!marker||marker.eoSlide)return;
  marker.eoSlide=1;
  var count=d[5]||0,visible=d[6]||4,bigWidth=d[1]||400,smallWidth=d[3]||100,loop=d[13],current=d[15]||0;
  var base=d[0];while(base&&Array.isArray(base[0]))base=base[0];
  var target=base&&base[3]||id;
  var last=loop?count:(big?count-1:Math.max(0,count-visible));
  var states=$$G{g_States};
  states.register(id,function(){return states.entry(id,String(current));});
  function format(i){
    var n=count?i%count:0,lastItem=Math.min(n+visible,count);
    var range=small&&visible>1;
    var f=range?(d[10]||'{cur_first_item} - {cur_last_item} of {total_items}'):(d[9]||'{cur_item} of {total_items}');
    return f.replace('{cur_item}',n+1).replace('{cur_first_item}',n+1).replace('{cur_last_item}',lastItem).replace('{total_items}',count);
  }
  function put(i,animate,done){
    var list=[[big,bigWidth],[small,smallWidth]],pending=0;
    list.forEach(function(t){
      if(!t[0])return;
      if(!animate){t[0].style.left=(-i*t[1])+'px';return;}
      pending++;
      $$L{_fx_Effect_Animate}(t[0],{left:-i*t[1]},400,function(){if(--pending==0&&done)done();});
    });
    if(!pending&&done)done();
  }
  function scrollTo(i){
    if(count<1)return;
    if(loop&&i<0){put(count,false);i=count-1;}
    if(i<0||i>last||i==current)return;
    current=i;
    put(i,true,function(){
      if(loop&&current>=count){current=current%count;put(current,false);}
      if(text)text.innerHTML=format(current);
      var handler=d[17]&&window[d[17]];
      if(typeof(handler)=='function')handler(obj,current);
      if(d[16])__doPostBack(target,'scroll');
    });
  }
  obj.scrollTo=scrollTo;
  var left=$('_left'),right=$('_right');
  if(left)left.addEventListener('click',function(){scrollTo(current-1);});
  if(right)right.addEventListener('click',function(){scrollTo(current+1);});
  for(var n=0;n<count+visible;n++){
    var item=$('_si'+n);
    if(!item)continue;
    item.style.cursor='pointer';
    (function(item,index){
      item.addEventListener('click',function(){scrollTo(index);});
      if(d[8]){
        item.addEventListener('mouseover',function(){item.className=d[8];});
        item.addEventListener('mouseout',function(){item.className=d[7]||'';});
      }
    })(item,n%count);
  }
  if(d[12]&&count>1){
    var timer=setInterval(function(){
      if(current>=last&&!loop){clearInterval(timer);return;}
      scrollTo(current+1);
    },d[14]||3000);
  }
};
