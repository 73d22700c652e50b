//alias=mp
// MultiPage: shows one of its PageViews at a time; the shown page posts back as "last|selected"
// (MultiPageAdapter.ApplyPostback). The server's define call creates the client object:
$$D{_fx_MultiPage}(id,ids,clientIds,sel,last){
  this.id=id;this.ids=ids;this.clientIds=clientIds;this.sel=sel;this.last=last;
  window.eo_multiPage.pages[id]=this;
  var self=this;
  $$G{g_States}.register(id,function(){return $$G{g_States}.entry(id,self.last+'|'+self.sel);});
};
window.eo_multiPage={
  pages:{},
  // shows the page named pageViewId (else the page at index) of the MultiPage with client id mpId
  select:function(mpId,pageViewId,index){
    var mp=this.pages[mpId];if(!mp)return;
    var target=-1;
    for(var i=0;i<mp.ids.length;i++)if(pageViewId?mp.ids[i]==pageViewId:i==index)target=i;
    if(target<0||target==mp.sel)return;
    for(var j=0;j<mp.clientIds.length;j++){var e=document.getElementById(mp.clientIds[j]);if(e)e.style.display=j==target?'':'none';}
    mp.last=mp.sel;mp.sel=target;
  }
};
