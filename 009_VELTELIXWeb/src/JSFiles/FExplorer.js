//alias=fe
// FileExplorer, plainest form. The server (App.Internal.FileExplorerAdapter) writes the explorer's layout template:
// its folder tree, its file grid (listing the selected folder) and its uploader; the element carries the selected
// folder (FileExplorer.AddAttributesToRender). The folder posts back as the explorer's entry of the client states
// ("folder|file", FileExplorerAdapter.ApplyPostback), so files the explorer's uploader uploads go into that folder.
$$D{_fx_Explorer}(a){this.d=a;};
$$D{_fx_ExplorerHolder}(a){this.d=a;};
(function(){
  var states=$$G{g_States};
  function init(el){
    states.register(el.id,function(){return states.entry(el.id,(el.getAttribute('data-eo-folder')||'')+'|');});
  }
  function start(){
    var list=document.querySelectorAll('[data-eo-explorer]');
    for(var i=0;i<list.length;i++)if(!list[i].eoExplorer){list[i].eoExplorer=1;init(list[i]);}
  }
  $$G{g_Scans}.add(start);
})();
