//alias=tv
// TreeView: the +/- sign expands or collapses a node; its check boxes (and the expanded nodes) post back with the
// next submit as the tree's state: per group "index"+letter('A'+flags: 1 selected, 2 expanded, 4*check state).
// Populate on demand: a node marked data-eo-populate has no child nodes yet; expanding it runs the tree's
// ActionCallback (data-eo-callback) with the node's parameter: the server raises ItemPopulate and answers the new
// child nodes' markup and a _fx_TreeView_NodePopulated call. The populated nodes post back in the state entry "c"
// (<EO_POPULATE>), so that the server populates them again.
$$D{_fx_TreeView_NodePopulated}(node){window.eo_nav.populated=node;};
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
  // runs the tree's callback with the node's parameter (what OnNodeExecute reads) and puts the new child nodes under
  // the node, in place of those it had; then done(group) (the FileExplorer lists a folder's sub folders again this way)
  nav.populate=function(control,item,parameter,done){
    var toggle=item.querySelector(':scope > .eo_toggle');
    item.removeAttribute('data-eo-populate');
    if(toggle)toggle.innerHTML='&hellip;';
    nav.populated=null;
    window.eo_Callback(control.getAttribute('data-eo-callback'),parameter,function(extra,output){
      if(!nav.populated)return;
      var path=item.getAttribute('data-eo-path'),old=nav.groupOf(item);
      if(control.eo_populated.indexOf(path)<0)control.eo_populated.push(path);
      var holder=document.createElement('div');
      holder.innerHTML=output||'';
      var group=holder.querySelector('.eo_grp');
      if(old)item.removeChild(old);
      if(group){item.appendChild(group);group.style.display='block';}
      if(toggle)toggle.innerHTML=group?'-':'';
      nav.fire(control,'afterpopulate',null,item);
      if(done)done(group);
    });
  };
  function populate(control,item,toggle,e){
    if(nav.fire(control,'groupexpand',e,item)===false)return;
    nav.populate(control,item,item.getAttribute('data-eo-populate'));
  }
  nav.each('TreeView',function(control){
    control.eo_populated=[];
    var marked=control.querySelectorAll('[data-eo-populated]');
    for(var i=0;i<marked.length;i++)control.eo_populated.push(marked[i].getAttribute('data-eo-path'));
    control.addEventListener('click',function(e){
      var item=nav.itemOf(control,e.target);if(!item||nav.disabled(item))return;
      if((' '+e.target.className+' ').indexOf(' eo_toggle ')>=0){
        if(item.getAttribute('data-eo-populate')!=null){populate(control,item,e.target,e);return;}
        var sub=nav.groupOf(item);
        if(sub){var open=sub.style.display=='none';if(nav.showGroup(control,item,sub,open,e))e.target.innerHTML=open?'-':'+';}
        return;
      }
      if((' '+e.target.className+' ').indexOf(' eo_check ')>=0){
        // ClientSideOnCheckStateChanging: false keeps the check box as it was
        if(nav.fire(control,'checkstatechanging',e,item)===false)e.preventDefault();
        return;
      }
      if(nav.click(control,item,e))nav.activate(control,item);
    });
    control.addEventListener('contextmenu',function(e){
      var item=nav.itemOf(control,e.target);
      if(!item||!control.getAttribute('data-eo-oncontextmenu'))return;
      e.preventDefault();
      nav.fire(control,'contextmenu',e,item);
    });
    $$G{g_States}.register(control.id,function(){
      var S=$$G{g_States},children=[groupState(control.querySelector('.eo_grp'),'s')],nodes=[];
      for(var i=0;i<control.eo_populated.length;i++)
        nodes.push(S.entry(String(i),'',[S.entry('s',control.eo_populated[i]),S.entry('d','<EO_POPULATE>'),S.entry('a','')]));
      if(nodes.length)children.push(S.entry('c','',nodes));
      return S.entry(control.id,'',children);
    });
  });
})();
