//alias=nv
// Navigation controls (Menu, ContextMenu, SlideMenu, TabStrip, TreeView), plainest form. The server writes every
// item as markup (App.Internal.NavigationRenderer: data-eo-* attributes); the Menu, SlideMenu, TabStrip and TreeView
// modules attach their behaviour to it. The define call the server writes holds the item data as constructor calls:
$$D{_fx_Menu}(a){this.d=a;};
$$D{_fx_SlideMenu}(a){this.d=a;};
$$D{_fx_TabStrip}(a){this.d=a;};
$$D{_fx_TreeView}(a){this.d=a;};
$$D{_fx_MenuItem}(a){this.d=a;};
$$D{_fx_TreeNode}(a){this.d=a;};
$$D{_fx_MenuGroup}(a){this.d=a;};
$$D{_fx_TabItemGroup}(a){this.d=a;};
$$D{_fx_TreeNodeGroup}(a){this.d=a;};
$$D{_fx_MenuItemText}(a){this.d=a;};
$$D{_fx_MenuItemStyles}(a){this.d=a;};
$$D{_fx_MenuItemImages}(a){this.d=a;};
$$D{_fx_NavigationItemImagesWrapper}(a){this.d=a;};
// Helpers the other navigation modules share (window.eo_nav).
window.eo_nav={
  scans:0,
  // runs fn(element) for every navigation control of the given type once the document is loaded, and again for the
  // controls a callback puts into the page (each control once)
  each:function(type,fn){
    var key='eo_scan'+(this.scans++);
    $$G{g_Scans}.add(function(){
      var list=document.querySelectorAll('[data-eo-type="'+type+'"]');
      for(var i=0;i<list.length;i++)if(!list[i][key]){list[i][key]=true;fn(list[i]);}
    });
  },
  // the item element an event happened in, within the given control (none inside a CustomItem that keeps its events)
  itemOf:function(control,node){
    while(node&&node!=control){
      if(node.getAttribute&&node.getAttribute('cancelBubble')=='true')return null;
      if(node.className&&(' '+node.className+' ').indexOf(' eo_item ')>=0)return node;
      node=node.parentNode;
    }
    return null;
  },
  // the item's child group (its submenu / pane / child nodes), if any
  groupOf:function(item){
    for(var i=0;i<item.children.length;i++)if((' '+item.children[i].className+' ').indexOf(' eo_grp ')>=0)return item.children[i];
    return null;
  },
  disabled:function(item){return item.getAttribute('data-eo-disabled')=='1';},
  // swaps the item's style class between its normal, hover and selected classes
  setLook:function(item,look){
    var all=['normal','hover','selected'];
    for(var i=0;i<all.length;i++){var c=item.getAttribute('data-eo-'+all[i]);if(c)item.classList.remove.apply(item.classList,c.split(' '));}
    var c2=item.getAttribute('data-eo-'+look)||item.getAttribute('data-eo-normal');
    if(c2)item.classList.add.apply(item.classList,c2.split(' '));
  },
  // the client side view of an item that the handlers get
  item:function(control,item){
    var path=item.getAttribute('data-eo-path'),id=path.substring(path.lastIndexOf(control.getAttribute('data-eo-separator')||'/')+1);
    var text=item.querySelector('.eo_text');
    return {element:item,getPath:function(){return path;},getItemID:function(){return /^_i\d+$/.test(id)?'':id;},
      getText:function(){return text?text.innerHTML:'';},getNavigator:function(){return control;}};
  },
  // calls the control's client side handler of the event name (ClientSideOnItemClick: "itemclick", ...) as
  // handler(e, info), info.getItem() the item; returns what the handler returns
  fire:function(control,name,e,item){
    var f=window[control.getAttribute('data-eo-on'+name)];
    if(typeof(f)!='function')return;
    var self=this;
    return f(e,{getItem:function(){return item?self.item(control,item):null;},getNavigator:function(){return control;}});
  },
  // shows or hides an item's group; the handlers: ClientSideOnGroupExpand (before, false keeps it closed),
  // ClientSideOnGroupCollapsed (after)
  showGroup:function(control,item,group,open,e){
    var shown=group.style.display!='none';
    if(shown==open)return false;
    if(open&&this.fire(control,'groupexpand',e,item)===false)return false;
    group.style.display=open?'block':'none';
    if(!open)this.fire(control,'groupcollapsed',e,item);
    return true;
  },
  // a click on an item: nothing for a disabled item; else the ClientSideOnItemClick handler (false cancels)
  click:function(control,item,e){
    if(this.disabled(item))return false;
    return this.fire(control,'itemclick',e,item)!==false;
  },
  // what a click on an item does: go to its URL or post back (the server raises ItemClick)
  activate:function(control,item){
    var url=item.getAttribute('data-eo-url');
    if(url){window.location.href=url;return true;}
    if(item.getAttribute('data-eo-postback')=='1'){
      window.__doPostBack(control.getAttribute('data-eo-postback'),item.getAttribute('data-eo-path'));
      return true;
    }
    return false;
  }
};
// Every navigation control: the pointer handlers (ClientSideOnItemMouseOver/Out/Down, ClientSideOnMouseOut), and the
// items that show a CustomItem get its element (rendered apart, in a hidden holder) moved into them.
$$G{g_Scans}.add(function(){
  var nav=window.eo_nav;
  var list=document.querySelectorAll('[data-eo-type]');
  for(var i=0;i<list.length;i++)(function(control){
    if(control.eo_pointer)return;
    control.eo_pointer=true;
    var across=function(name){
      return function(e){
        var item=nav.itemOf(control,e.target);
        if(item&&!nav.disabled(item)&&!(e.relatedTarget&&item.contains(e.relatedTarget)))nav.fire(control,name,e,item);
        if(name=='itemmouseout'&&!(e.relatedTarget&&control.contains(e.relatedTarget)))nav.fire(control,'mouseout',e,null);
      };
    };
    control.addEventListener('mouseover',across('itemmouseover'));
    control.addEventListener('mouseout',across('itemmouseout'));
    control.addEventListener('mousedown',function(e){
      var item=nav.itemOf(control,e.target);
      if(item&&!nav.disabled(item))nav.fire(control,'itemmousedown',e,item);
    });
  })(list[i]);
  var items=document.querySelectorAll('.eo_item[data-eo-customitem]');
  for(var j=0;j<items.length;j++){
    var custom=document.getElementById(items[j].getAttribute('data-eo-customitem'));
    var text=items[j].querySelector('.eo_text');
    if(custom&&text&&!items[j].contains(custom))text.appendChild(custom);
  }
});
