//alias=fe
// FileExplorer, plainest form. The server (App.Internal.FileExplorerAdapter) writes the explorer's layout template:
// its folder tree (FolderTree), its file grid (FileGrid, listing the selected folder), its uploader (FileUploader) and
// whatever else the template holds (a ToolBar, PathLabel, PreviewPanel); the element carries the selected folder
// (FileExplorer.AddAttributesToRender). The define call's data holds the explorer's client state slots, each at
// slot + 1: [1] PathLabel, [2] FolderTree, [3] FileGrid, [4] the enabled actions (1 create, 2 rename, 4 delete folder,
// 8 upload, 16 rename, 32 delete file), [5] the explorer's callback, [6] FileUploader, [7] ClientSideOnFileSelected,
// [8] TargetControl, [9] NoPreviewHtml, [11] the selected folder.
// A click on a folder of the tree selects it: the grid lists it (its callback runs the grid's InternalCommand
// "update"), PathLabel shows it. The first root folder (RootFolder) can be changed; the others (BrowseOnlyRootFolders)
// are only browsed, and no root folder is renamed or deleted. The tool bar's NewFolder / RenameFolder / DeleteFolder /
// Refresh / Upload / CancelUpload items (their owner is the explorer) are enabled as the actions allow: a new folder
// and a renamed one take their name in a text box in the tree (Enter: done, Escape: cancelled); the explorer's callback
// ("new_folder", "rename_folder", "delete_folder", "rename_file": the action and its arguments as a state entry) does
// the work, then the tree lists the parent folder's sub folders again. A click on a file selects it: TargetControl
// gets its URL, PreviewPanel shows it (an image) or NoPreviewHtml, ClientSideOnFileSelected is called with
// (explorer, path, url). The grid's Rename column renames a file (AllowRenameFile); the header of its Delete column
// deletes the checked files (AllowDeleteFile, InternalCommand "delete_gridview"). The folder and the file post back as
// the explorer's entry of the client states ("folder|file", FileExplorerAdapter.ApplyPostback), so files the
// explorer's uploader uploads go into that folder.
$$D{_fx_Explorer}(a){this.d=a;};
$$D{_fx_ExplorerHolder}(a){this.d=a;};
$$D{_fx_eo_FileExplorer_DeleteSelected}(id){var x=window.eo_explorers[id];if(x)x.deleteFiles();};
(function(){
  var states=$$G{g_States},nav,explorers=window.eo_explorers={},data={};
  function Explorer(obj,d){
    var self=this;
    nav=window.eo_nav;
    this.obj=obj;this.d=d;this.id=obj.id;this.el=document.getElementById(obj.id);
    this.folder=d[11]||this.el.getAttribute('data-eo-folder')||'';this.file='';
    this.el.eoCommand=function(command){self.command(command);};
    states.register(this.id,function(){return states.entry(self.id,self.folder+'|'+self.file);});
    this.tree=document.getElementById(d[2]);
    if(this.tree)this.tree.addEventListener('click',function(e){
      var item=nav.itemOf(self.tree,e.target);
      if(item&&!item.eoNew&&e.target.tagName!='INPUT'&&!/\beo_toggle\b/.test(e.target.className))self.select(item,true);
    });
    var items=this.tree?this.tree.querySelectorAll('.eo_item'):[];
    for(var i=0;i<items.length;i++)if(this.path(items[i])==this.folder)this.select(items[i],false);
    if(!this.item)this.update();
    this.grid();
  }
  // a tree node's folder: its path with '/'
  Explorer.prototype.path=function(item){return item.getAttribute('data-eo-path').replace(/\\/g,'/');};
  Explorer.prototype.allowed=function(flag){return (this.d[4]&flag)!=0&&this.writable;};
  Explorer.prototype.grid=function(){
    var self=this,g=($$G{g_Grids}||{})[this.d[3]];
    if(g&&!g.eoExplorer){
      g.eoExplorer=this;
      g.onselect=function(m,values){self.selectFile(values[0]);};
      g.oncommand=function(r,cmd,m){return self.gridCommand(g,cmd,m);};
    }
    return g;
  };
  // selects a folder of the tree (list: the grid lists it)
  Explorer.prototype.select=function(item,list){
    if(this.item){this.item.removeAttribute('data-eo-sel');this.look(this.item,false);}
    this.item=item;item.setAttribute('data-eo-sel','1');this.look(item,true);
    this.folder=this.path(item);this.el.setAttribute('data-eo-folder',this.folder);
    var top=item;while(top.parentNode.parentNode!=this.tree)top=top.parentNode.parentNode;
    this.isRoot=top==item;this.writable=top==this.tree.querySelector('.eo_item');
    var label=document.getElementById(this.d[1]),text=[];
    for(var n=item;n!=this.tree;n=n.parentNode)if(n.classList.contains('eo_item'))text.unshift(n.querySelector(':scope > .eo_text').textContent);
    if(label)label.textContent=text.join('/').replace(/\/\/+/g,'/');
    this.update();
    if(list){this.selectFile('');this.list();}
  };
  Explorer.prototype.look=function(item,selected){
    if(nav.setLook)nav.setLook(item,selected?'selected':'normal');
    var text=item.querySelector(':scope > .eo_text');
    if(text)text.style.cssText=selected?'background-color:#316ac5;color:white;':'';
  };
  // the grid lists the selected folder again
  Explorer.prototype.list=function(command){
    var g=this.grid();
    if(g)window.eo_Callback(g.callback,(command||'update')+'|'+this.folder);
  };
  // the tool bar items and the uploader as the actions allow
  Explorer.prototype.update=function(){
    var enabled={NewFolder:this.allowed(1),RenameFolder:this.allowed(2)&&!this.isRoot,DeleteFolder:this.allowed(4)&&!this.isRoot,
      Refresh:true,Upload:this.allowed(8),CancelUpload:this.allowed(8)};
    var bars=this.el.querySelectorAll('table[data-eo-owner="'+this.id+'"]');
    for(var i=0;i<bars.length;i++){
      var commands=bars[i].getAttribute('data-eo-commands').split('|');
      for(var n=0;n<commands.length;n++){
        var item=document.getElementById(bars[i].id+'_i'+n);
        if(item&&commands[n] in enabled)eo_ToolBarItemEnable(item,enabled[commands[n]]);
      }
    }
    var uploader=document.getElementById(this.d[6]);
    if(uploader){
      var inputs=uploader.querySelectorAll('input[type=file]');
      for(var k=0;k<inputs.length;k++)inputs[k].disabled=!this.allowed(8);
      if(!this.allowed(8))uploader.querySelector('[id$=_UploadButton]').disabled=true;
    }
  };
  Explorer.prototype.command=function(command){
    var id=this.d[6];
    if(command=='NewFolder')this.newFolder();
    else if(command=='RenameFolder')this.rename();
    else if(command=='DeleteFolder')this.deleteFolder();
    else if(command=='Refresh'){this.refresh(this.item);this.list();}
    else if(command=='Upload'||command=='CancelUpload'){
      var button=document.getElementById(id+(command=='Upload'?'_UploadButton':'_CancelButton'));
      if(button&&!button.disabled)button.click();
    }
  };
  // the explorer's callback: the action and its arguments as a state entry; done(result)
  Explorer.prototype.call=function(action,args,done){
    var children=[];
    for(var i=0;i<args.length;i++)children.push(states.entry(String(i),args[i]));
    window.eo_Callback(this.d[5],btoa(states.entry('a',action,children)),function(extra){done(extra||'');});
  };
  // the tree lists the sub folders of a folder again (its populate on demand callback), then selects the one named
  Explorer.prototype.refresh=function(item,name){
    var self=this,esc=function(s){return String(s).replace(/!/g,'!0').replace(/\r/g,'!1').replace(/\n/g,'!2');};
    var path=item.getAttribute('data-eo-path'),text=item.querySelector(':scope > .eo_text').textContent;
    var id=item.parentNode.parentNode==this.tree?path:text;
    var parameter=[path,text,id,'',item.getAttribute('data-eo-index'),'','','0',''].map(esc).join('\r\n');
    nav.populate(this.tree,item,parameter,function(group){
      var list=group?group.children:[];
      for(var i=0;i<list.length;i++)if(name!=null&&list[i].querySelector(':scope > .eo_text').textContent==name)self.select(list[i],true);
    });
  };
  // forgets the populated state of a folder that is gone (renamed or deleted)
  Explorer.prototype.forget=function(item){
    var path=item.getAttribute('data-eo-path'),list=this.tree.eo_populated||[];
    for(var i=list.length-1;i>=0;i--)if(list[i]==path||list[i].indexOf(path+'\\')==0)list.splice(i,1);
  };
  // a text box in the tree's node takes the folder's name: done(name) on Enter, cancel() on Escape
  Explorer.prototype.edit=function(item,name,done,cancel){
    var text=item.querySelector(':scope > .eo_text'),old=text.innerHTML,box=document.createElement('input'),over=false;
    box.type='text';box.value=name;
    text.innerHTML='';text.appendChild(box);box.focus();box.select();
    function end(ok){
      if(over)return;over=true;
      text.innerHTML=old;
      if(ok&&box.value&&(box.value!=name||item.eoNew))done(box.value);else cancel();
    }
    box.addEventListener('keydown',function(e){
      if(e.key=='Enter'){e.preventDefault();end(true);}
      else if(e.key=='Escape')end(false);
    });
    box.addEventListener('blur',function(){end(true);});
  };
  Explorer.prototype.newFolder=function(){
    if(!this.allowed(1)||!this.item)return;
    var self=this,parent=this.item,group=nav.groupOf(parent),item=document.createElement('div');
    if(!group){group=document.createElement('div');group.className='eo_grp';group.style.paddingLeft='16px';parent.appendChild(group);}
    group.style.display='block';
    item.className='eo_item';item.eoNew=true;item.setAttribute('data-eo-index',group.children.length);item.innerHTML='<span class="eo_toggle" style="display:inline-block;width:14px;"></span><span class="eo_text">New Folder</span>';
    group.appendChild(item);
    this.edit(item,'New Folder',function(name){
      self.call('new_folder',[self.folder,name],function(created){group.removeChild(item);if(created)self.refresh(parent,created);});
    },function(){group.removeChild(item);});
  };
  Explorer.prototype.rename=function(){
    if(!this.allowed(2)||this.isRoot)return;
    var self=this,item=this.item,parent=item.parentNode.parentNode;
    this.edit(item,item.querySelector(':scope > .eo_text').textContent,function(name){
      self.call('rename_folder',[self.folder,name],function(renamed){
        if(renamed){self.forget(item);self.refresh(parent,renamed);}
      });
    },function(){});
  };
  Explorer.prototype.deleteFolder=function(){
    if(!this.allowed(4)||this.isRoot)return;
    var self=this,item=this.item,parent=item.parentNode.parentNode;
    if(!window.confirm('Delete the folder "'+item.querySelector(':scope > .eo_text').textContent+'" and all it holds?'))return;
    this.call('delete_folder',[this.folder],function(result){
      if(!result)return;
      self.forget(item);
      self.select(parent,true);
      self.refresh(parent);
    });
  };
  // a file selected in the grid (its item key: "path|url")
  Explorer.prototype.selectFile=function(key){
    var parts=String(key||'').split('|'),url=parts[1]||'';
    this.file=parts[0].replace(/\\/g,'/');
    var target=document.getElementById(this.d[8]);
    if(target)if('value' in target)target.value=url;else target.textContent=url;
    var cell=document.querySelector('#'+this.id+'_t td');
    if(cell)cell.innerHTML=!this.file?'':/\.(gif|jpe?g|png|bmp|svg)$/i.test(this.file)?'<img style="max-width:100%" />':this.d[9]||'';
    if(cell&&cell.firstChild&&cell.firstChild.tagName=='IMG')cell.firstChild.src=url;
    var handler=window[this.d[7]];
    if(this.file&&typeof(handler)=='function')handler(this.obj,this.file,url);
  };
  // the grid's Rename column (an edit command column) renames the file through the explorer's callback
  Explorer.prototype.gridCommand=function(g,cmd,m){
    var self=this;
    if(cmd=='Edit')return this.allowed(16);
    if(cmd!='Update'||m==null)return true;
    var box=g.element.querySelector('input[id^="'+g.id+'_edit_"]'),c=box?+box.id.substring(g.id.length+6):0;
    if(box&&box.value&&box.value!=g.rows[m][c+3])this.call('rename_file',[g.rows[m][0],box.value],function(){self.list();});
    else this.list();
    return false;
  };
  // the header of the grid's Delete column: deletes the checked files
  Explorer.prototype.deleteFiles=function(){
    var g=this.grid(),checked=0;
    if(!g||!this.allowed(32))return;
    for(var m=0;m<g.rows.length;m++)for(var c=0;c<g.columns.length;c++)if(g.columns[c].kind=='c'&&g.rows[m][c+3]==1)checked++;
    if(checked&&window.confirm('Delete the '+checked+' checked file(s)?'))this.list('delete_gridview');
  };
  // each explorer starts after the other modules' page scans (its grid, its uploader's file inputs)
  function start(){
    setTimeout(function(){
      for(var id in data){var el=document.getElementById(id);if(el&&!el.eoCommand)explorers[id]=new Explorer(data[id].obj,data[id].d);}
    },0);
  }
  $$L{_fx_Explorer}.prototype.init=function(obj){data[obj.id]={obj:obj,d:this.d||[]};start();};
  $$G{g_Scans}.add(start);
})();
