//alias=m
// Menu, ContextMenu (and SlideMenu): a submenu opens while the pointer is on its item, with its effects; clicking an
// item goes to its URL or posts back. A ContextMenu opens at the pointer on a right click on its target element. A
// SlideMenu's panes (groups marked data-eo-pane) open in place: SlideMenu.js handles them and their headers.
(function(){
  var nav=window.eo_nav;
  function flyout(item){
    var group=nav.groupOf(item);
    return group&&!group.getAttribute('data-eo-pane')?group:null;
  }
  // opens or closes a submenu with its effect (data-eo-expand / data-eo-collapse: "type,duration", EffectsIntf.js);
  // a submenu opened again while it closes stops closing
  function toggle(control,item,group,open,e){
    if(open&&group.eoClosing){group.eoClosing=false;group.style.display='none';}
    if(!nav.showGroup(control,item,group,open,e))return;
    var data=group.getAttribute(open?'data-eo-expand':'data-eo-collapse');
    if(!data)return;
    var effect=new $$L{_fx_EffectData}([null].concat(data.split(',').map(Number)));
    if(open){effect.play(group,true);return;}
    group.style.display='block';group.eoClosing=true;
    effect.play(group,false,function(){group.eoClosing=false;group.style.display='none';});
  }
  function hookItems(control){
    control.addEventListener('mouseover',function(e){
      var item=nav.itemOf(control,e.target);if(!item||nav.disabled(item))return;
      nav.setLook(item,'hover');
      var group=flyout(item);if(group)toggle(control,item,group,true,e);
    });
    control.addEventListener('mouseout',function(e){
      var item=nav.itemOf(control,e.target);if(!item||nav.disabled(item))return;
      if(e.relatedTarget&&item.contains(e.relatedTarget))return;
      nav.setLook(item,item.getAttribute('data-eo-sel')=='1'?'selected':'normal');
      var group=flyout(item);if(group)toggle(control,item,group,false,e);
    });
    control.addEventListener('click',function(e){
      var item=nav.itemOf(control,e.target);if(!item)return;
      e.stopPropagation();
      var group=nav.groupOf(item);
      if(group&&group.getAttribute('data-eo-pane'))return;
      if(!nav.click(control,item,e))return;
      if(nav.activate(control,item)&&control.getAttribute('data-eo-target'))control.style.display='none';
    });
  }
  nav.each('Menu',function(control){
    hookItems(control);
    var targetId=control.getAttribute('data-eo-target');
    if(targetId==null)return;
    // a ContextMenu: absolute, hidden; shown where the target is right-clicked
    document.body.appendChild(control);
    var target=targetId?document.getElementById(targetId):document;
    if(!target)return;
    target.addEventListener('contextmenu',function(e){
      e.preventDefault();
      control.style.left=(e.pageX)+'px';
      control.style.top=(e.pageY)+'px';
      control.style.display='block';
    });
    document.addEventListener('click',function(){control.style.display='none';});
  });
  nav.each('SlideMenu',hookItems);
})();
