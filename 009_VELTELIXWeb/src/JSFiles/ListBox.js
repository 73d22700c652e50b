//alias=lb
// ListBox, plainest form. The server (App.Internal.ListBoxControl) writes the items as divs "{id}_bs_i{n}"; a click
// selects an item (a Ctrl+click adds it). The selection goes back as the control's entry of the posted client
// states: "+" (changed) and the selected indices joined by "|" (ListBox.SetFilter).
$$D{_fx_ListBox}(a){this.d=a;};
(function(){
  function ListBox(id){
    var self=this;this.id=id;this.selected=[];this.changed=false;
    for(var n=0;;n++){
      var item=document.getElementById(id+'_bs_i'+n);if(!item)break;
      item.style.cursor='pointer';
      (function(n,item){item.addEventListener('click',function(e){
        if(!e.ctrlKey)self.selected=[];
        var at=self.selected.indexOf(n);if(at>=0)self.selected.splice(at,1);else self.selected.push(n);
        self.changed=true;self.mark();
      });})(n,item);
    }
    $$G{g_States}.register(id,function(){return self.changed?$$G{g_States}.entry(id,'+'+self.selected.join('|')):null;});
  }
  ListBox.prototype.mark=function(){
    for(var n=0;;n++){
      var item=document.getElementById(this.id+'_bs_i'+n);if(!item)break;
      var on=this.selected.indexOf(n)>=0;
      item.style.backgroundColor=on?'#316ac5':'';item.style.color=on?'white':'';
    }
  };
  function start(){
    var list=document.querySelectorAll('div[id$="_bsOuter"]');
    for(var i=0;i<list.length;i++){var id=list[i].id.substring(0,list[i].id.length-8);if(!list[i].eoListBox){list[i].eoListBox=new ListBox(id);}}
  }
  $$G{g_Scans}.add(start);
})();
