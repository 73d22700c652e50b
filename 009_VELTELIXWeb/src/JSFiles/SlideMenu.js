//alias=sm
// SlideMenu: each top item is the header of a pane (its group, data-eo-pane) that slides open in place below it.
// The control's element carries its settings: data-eo-single (SingleExpand: opening a pane closes the others),
// data-eo-effect (SlideEffectType: 0 none, 1 glide, 2 fade), data-eo-duration (SlideEffectDuration, ms),
// data-eo-expandonclick (0: a pane opens when the pointer is on its header), data-eo-expandempty (ExpandEmptyPane).
// A header with a pane opens and closes it (ClientSideOnItemClick runs; no postback); the pane's items post back or
// go to their URL as a Menu's do. The open panes post back with the next submit (top items "index"+letter('A'+flags:
// 1 selected, 2 expanded)).
(function(){
  var nav=window.eo_nav;
  function headers(control){
    var top=control.querySelector('.eo_grp');
    return top?top.children:[];
  }
  function paneOf(item){
    var group=nav.groupOf(item);
    return group&&group.getAttribute('data-eo-pane')?group:null;
  }
  // plays the effect while the pane opens or closes
  function slide(control,pane,open){
    var effect=parseInt(control.getAttribute('data-eo-effect'),10)||0,ms=parseInt(control.getAttribute('data-eo-duration'),10)||0;
    if(pane.eo_height==null)pane.eo_height=pane.style.height;
    clearTimeout(pane.eo_timer);
    if(!effect||ms<=0)return;
    var full=pane.eo_height||pane.scrollHeight+'px';
    pane.style.display='block';
    pane.style.overflow='hidden';
    pane.style.transition='';
    if(effect==1)pane.style.height=open?'0px':full;else pane.style.opacity=open?'0':'1';
    void pane.offsetHeight;
    pane.style.transition=(effect==1?'height ':'opacity ')+ms+'ms';
    if(effect==1)pane.style.height=open?full:'0px';else pane.style.opacity=open?'1':'0';
    pane.eo_timer=setTimeout(function(){
      pane.style.transition='';pane.style.opacity='';pane.style.height=pane.eo_height;pane.style.overflow='auto';
      if(!open)pane.style.display='none';
    },ms);
  }
  function mark(item,open){
    if(open)item.setAttribute('data-eo-sel','1');else item.removeAttribute('data-eo-sel');
    nav.setLook(item,open?'selected':'normal');
  }
  // opens (or closes) the pane of a header; SingleExpand closes the others
  function expand(control,item,open,e){
    var pane=paneOf(item);
    if(!pane&&open&&control.getAttribute('data-eo-expandempty')=='1'){
      pane=document.createElement('div');pane.className='eo_grp';pane.setAttribute('data-eo-pane','1');pane.style.display='none';
      item.appendChild(pane);
    }
    if(!pane)return;
    if(open&&control.getAttribute('data-eo-single')=='1'){
      var list=headers(control);
      for(var i=0;i<list.length;i++)if(list[i]!=item&&paneOf(list[i])&&paneOf(list[i]).style.display!='none')expand(control,list[i],false,e);
    }
    if(!nav.showGroup(control,item,pane,open,e))return;
    mark(item,open);
    slide(control,pane,open);
  }
  nav.each('SlideMenu',function(control){
    var list=headers(control);
    for(var i=0;i<list.length;i++){var pane=paneOf(list[i]);if(pane&&pane.style.display!='none')mark(list[i],true);}
    var isHeader=function(item){return item&&item.parentNode==control.querySelector('.eo_grp');};
    control.addEventListener('click',function(e){
      var item=nav.itemOf(control,e.target);
      if(!isHeader(item)||nav.disabled(item))return;
      var pane=paneOf(item);
      if(!pane&&control.getAttribute('data-eo-expandempty')!='1')return; // a header without a pane: a plain item (Menu.js)
      if(pane&&!nav.click(control,item,e))return; // a header's click opens or closes its pane (no postback)
      if(control.getAttribute('data-eo-expandonclick')=='0')return; // the pointer opens the panes
      var open=!pane||pane.style.display=='none';
      if(!open&&control.getAttribute('data-eo-single')=='1')return; // one pane stays open
      expand(control,item,open,e);
    });
    control.addEventListener('mouseover',function(e){
      var item=nav.itemOf(control,e.target);
      if(isHeader(item)&&!nav.disabled(item)&&control.getAttribute('data-eo-expandonclick')=='0')expand(control,item,true,e);
    });
    $$G{g_States}.register(control.id,function(){
      var parts=[],list=headers(control);
      for(var i=0;i<list.length;i++){
        var pane=paneOf(list[i]),flags=(list[i].getAttribute('data-eo-sel')=='1'?1:0)|(pane&&pane.style.display!='none'?2:0);
        parts.push(list[i].getAttribute('data-eo-index')+String.fromCharCode(65+flags));
      }
      return $$G{g_States}.entry(control.id,parts.join(','));
    });
  });
})();
