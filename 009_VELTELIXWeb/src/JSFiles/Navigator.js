//alias=nv
// Navigation controls (Menu, ContextMenu, SlideMenu, TabStrip, TreeView), plainest form. The server writes every
// item as markup (App.Internal.NavigationRenderer: data-eo-* attributes); the Menu, TabStrip and TreeView modules
// attach their behaviour to it. The define call the server writes holds the item data as constructor calls:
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
  // runs fn(element) for every navigation control of the given type, once the document is loaded
  each:function(type,fn){
    var run=function(){
      var list=document.querySelectorAll('[data-eo-type="'+type+'"]');
      for(var i=0;i<list.length;i++)fn(list[i]);
    };
    if(document.readyState=='loading')document.addEventListener('DOMContentLoaded',run);else run();
  },
  // the item element an event happened in, within the given control
  itemOf:function(control,node){
    while(node&&node!=control){if(node.className&&(' '+node.className+' ').indexOf(' eo_item ')>=0)return node;node=node.parentNode;}
    return null;
  },
  // the item's child group (its submenu / child nodes), if any
  groupOf:function(item){
    for(var i=0;i<item.children.length;i++)if((' '+item.children[i].className+' ').indexOf(' eo_grp ')>=0)return item.children[i];
    return null;
  },
  // swaps the item's style class between its normal, hover and selected classes
  setLook:function(item,look){
    var all=['normal','hover','selected'];
    for(var i=0;i<all.length;i++){var c=item.getAttribute('data-eo-'+all[i]);if(c)item.classList.remove.apply(item.classList,c.split(' '));}
    var c2=item.getAttribute('data-eo-'+look)||item.getAttribute('data-eo-normal');
    if(c2)item.classList.add.apply(item.classList,c2.split(' '));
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
