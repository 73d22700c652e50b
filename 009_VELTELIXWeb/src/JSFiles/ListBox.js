//alias=lb
// ListBox, plainest form. The server (VELTELIX.Web.ListBox, App.Internal.ListBoxControl) writes the items as divs in
// "{id}_bs" and hands them to the define call (each state slot at slot + 1): [2] AllowMultiSelect, [3]
// MultiSelectModifier (1 Alt, 2 Shift, 3 Control), [9] AutoPostBack, [10] ClientSideOnItemSelected, [13]
// MoreItemsMessageFormat, [14] NoMoreItemsMessageFormat, [15] LoadingItemsHtml, [16] TotalItemCount, [19] the client id
// of its callback, [20] the items: [client id, text, value, icon, states (1 selected, 2 disabled, 4 hidden)].
// A click selects an item; with AllowMultiSelect a click with the modifier key adds or removes it. The selection goes
// back as the control's entry of the posted client states: "+" (changed) and the selected indices joined by "|"
// (ListBox.SetFilter). With TotalItemCount set, the message under the list ("{id}_mi") tells how many items remain;
// scrolling to the end of the list or clicking the message loads more through the callback ("moreitems":
// MoreItemsNeeded), whose data eo_ListBox_UpdateData=[new items, their html, TotalItemCount] appends them.
$$D{_fx_ListBox}(a){this.d=a;};
(function(){
  var keys=[null,'altKey','shiftKey','ctrlKey'];
  function ListBox(id,d){
    var self=this;this.id=id;this.d=d;this.items=[];this.changed=false;this.loading=false;
    var base=d[0];while(base&&base[0]&&typeof(base[0])=='object')base=base[0];
    this.uniqueId=base&&base[3]||id;
    this.total=d[16]==null?-1:d[16];
    this.add(d[20]||[]);
    // the item list scrolls inside the list box (the height the list box's other parts leave it)
    var element=document.getElementById(id),body=document.getElementById(id+'_b');
    if(element&&body&&element.style.height){
      body.style.overflowY='auto';
      body.style.height=Math.max(20,element.clientHeight-(element.scrollHeight-body.offsetHeight))+'px';
      body.addEventListener('scroll',function(){if(body.scrollTop+body.clientHeight>=body.scrollHeight-2)self.more();});
    }
    this.message=document.getElementById(id+'_mi');
    if(this.message){this.message.style.cursor='pointer';this.message.addEventListener('click',function(){self.more();});}
    this.showMessage();
    $$G{g_States}.register(id,function(){
      if(!self.changed)return null;
      var list=[];
      for(var i=0;i<self.items.length;i++)if(self.items[i][4]&1)list.push(i);
      return $$G{g_States}.entry(id,'+'+list.join('|'));
    });
  }
  ListBox.prototype.add=function(list){
    var self=this;
    for(var i=0;i<list.length;i++)(function(item,n){
      self.items.push(item);
      var div=document.getElementById(item[0]);
      if(!div)return;
      div.style.cursor='pointer';
      div.addEventListener('click',function(e){self.click(n,e);});
    })(list[i],this.items.length);
    this.mark();
  };
  ListBox.prototype.click=function(n,e){
    var item=this.items[n],key=keys[this.d[3]==null?2:this.d[3]];
    if(item[4]&2)return;
    if(this.d[2]&&(!key||e[key]))item[4]^=1;
    else for(var i=0;i<this.items.length;i++)this.items[i][4]=i==n?this.items[i][4]|1:this.items[i][4]&~1;
    this.changed=true;this.mark();
    var handler=this.d[10]&&window[this.d[10]];
    if(handler)handler(this,item);
    if(this.d[9])__doPostBack(this.uniqueId,'');
  };
  ListBox.prototype.mark=function(){
    for(var i=0;i<this.items.length;i++){
      var div=document.getElementById(this.items[i][0]);if(!div)continue;
      var on=(this.items[i][4]&1)!=0;
      div.style.backgroundColor=on?'#316ac5':'';div.style.color=on?'white':'';
    }
  };
  ListBox.prototype.showMessage=function(){
    if(!this.message||this.total<0)return;
    var remaining=this.total-this.items.length;
    var text=this.loading?(this.d[15]||'Loading more items...'):remaining>0?(this.d[13]||'{remaining} more item(s) available.'):(this.d[14]||'No more items.');
    this.message.innerHTML=text.replace('{remaining}',remaining);
    this.message.style.display='';
  };
  // loads the next items through the list box's callback (MoreItemsNeeded on the server)
  ListBox.prototype.more=function(){
    var self=this;
    if(this.loading||this.total<0||this.items.length>=this.total||!this.d[19])return;
    this.loading=true;this.showMessage();
    eo_Callback(this.d[19],'moreitems',function(extra){
      self.loading=false;
      if(extra){
        (0,eval)(extra);
        var data=window.eo_ListBox_UpdateData;
        var holder=document.createElement('div');holder.innerHTML=data[1];
        var list=document.getElementById(self.id+'_bs');
        while(holder.firstChild)list.appendChild(holder.firstChild);
        self.total=data[2]==null?-1:data[2];
        self.add(data[0]);
      }
      self.showMessage();
    });
  };
  $$L{_fx_ListBox}.prototype.init=function(obj){
    var element=document.getElementById(obj.id);
    if(element&&!element.eoListBox)element.eoListBox=new ListBox(obj.id,this.d);
  };
})();
