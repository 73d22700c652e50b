//alias=tb
// ToolBar, plainest form. The server (App.Internal.ToolBarRenderer) writes the tool bar as a table whose items are
// divs "{id}_i{n}"; the table carries the hover/down styles and, with AutoPostBack, the control's UniqueID
// (ToolBar.AddAttributesToRender). Hovering an item shows its hover style; a click posts back with the item's index
// (ToolBar.RaisePostBackEvent -> ItemClick). A disabled item (data-eo-disabled, ToolBarItem.Disabled) shows dimmed and
// does nothing; its owner may enable it (eo_ToolBarItemEnable). The items of a tool bar owned by another control
// (ToolBar.OwnerClientId) run their command through the owner element's eoCommand(command), else the Editor's.
window.eo_ToolBarItemEnable=function(item,enabled){
  if(enabled)item.removeAttribute('data-eo-disabled');else item.setAttribute('data-eo-disabled','1');
  item.style.opacity=enabled?'':'0.4';
};
$$D{_fx_ToolBar}(a){this.d=a;};
$$D{_fx_ToolBarItem}(a){this.d=a;};
$$L{_fx_Items}=$$L{_fx_Items}||function(a){this.d=a;};
(function(){
  function init(table){
    var hover=table.getAttribute('data-eo-hover'),down=table.getAttribute('data-eo-down'),target=table.getAttribute('data-eo-postback');
    for(var n=0;;n++){
      var item=document.getElementById(table.id+'_i'+n);if(!item)break;
      (function(item,n){
        var normal=item.getAttribute('style')||'';
        function off(){return item.getAttribute('data-eo-disabled')=='1';}
        if(off())eo_ToolBarItemEnable(item,false);
        if(hover){
          item.addEventListener('mouseover',function(){if(!off())item.setAttribute('style',hover);});
          item.addEventListener('mouseout',function(){if(!off())item.setAttribute('style',normal);});
        }
        if(down)item.addEventListener('mousedown',function(){if(!off())item.setAttribute('style',down);});
        var owner=table.getAttribute('data-eo-owner'),commands=(table.getAttribute('data-eo-commands')||'').split('|');
        if(owner)item.addEventListener('click',function(){
          var o=document.getElementById(owner);if(off())return;
          if(o&&o.eoCommand)o.eoCommand(commands[n]);else if(window.eo_EditorCommand)eo_EditorCommand(owner,commands[n]);
        });
        else if(target)item.addEventListener('click',function(){if(!off())__doPostBack(target,String(n));});
      })(item,n);
    }
  }
  function start(){
    var list=document.querySelectorAll('table[data-eo-hover]');
    for(var i=0;i<list.length;i++)if(!list[i].eoToolBar){list[i].eoToolBar=1;init(list[i]);}
  }
  $$G{g_Scans}.add(start);
})();
