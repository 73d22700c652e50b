//alias=tv
// TreeView: the +/- sign expands or collapses a node; its check boxes (and the expanded nodes) post back with the
// next submit as the tree's state: per group "index"+letter('A'+flags: 1 selected, 2 expanded, 4*check state).
(function(){
  var nav=window.eo_nav;
  function groupState(group,name){
    var parts=[],children=[];
    var items=group?group.children:[];
    for(var i=0;i<items.length;i++){
      var item=items[i];
      var flags=0;
      if(item.getAttribute('data-eo-sel')=='1')flags|=1;
      var sub=nav.groupOf(item);
      if(sub&&sub.style.display!='none')flags|=2;
      var box=item.querySelector(':scope > .eo_check');
      if(box&&box.checked)flags|=4;
      var idx=item.getAttribute('data-eo-index');
      parts.push(idx+String.fromCharCode(65+flags));
      if(sub)children.push(groupState(sub,idx));
    }
    return $$G{g_States}.entry(name,parts.join(','),children.length?children:null);
  }
  nav.each('TreeView',function(control){
    control.addEventListener('click',function(e){
      var item=nav.itemOf(control,e.target);if(!item)return;
      if((' '+e.target.className+' ').indexOf(' eo_toggle ')>=0){
        var sub=nav.groupOf(item);
        if(sub){var open=sub.style.display=='none';sub.style.display=open?'block':'none';e.target.innerHTML=open?'-':'+';}
        return;
      }
      if((' '+e.target.className+' ').indexOf(' eo_check ')>=0)return;
      nav.activate(control,item);
    });
    $$G{g_States}.register(control.id,function(){
      return $$G{g_States}.entry(control.id,'',[groupState(control.querySelector('.eo_grp'),'s')]);
    });
  });
})();
