//alias=gd
// Grid, plainest form. The server (App.Internal.GridRenderer) writes the item rows as empty cell divs with ids
// "{grid}_i{row}_c{col}", the item values in the hidden field "{grid}_data" (rows [key,styleSet,deleted,v0,v1..],
// CharEscaper-encoded) and, on the grid's element (Grid.AddAttributesToRender), the kinds of its columns
// (data-eo-columns), its running mode, page, page size, pager settings, whether a new item can be added and its
// callback. This module fills the cells, and posts the client's changes back as the grid's entry of the posted client
// states (App.Internal.GridRenderer.ApplyPostback): children "changes" (0|col|row|value: cell edited, 1|col|order:
// column sorted, 2|row|1: item deleted), "n" (items added after the posted ones) and "p" (the page to show).
//   RunningMode Server (0): every change posts the page back (__doPostBack).
//   RunningMode Callback (1): changes and pages go through the grid's callback (eo_Callback); the server answers with
//     _fx_eo_Grid_DoneCallback (GridRenderer.OnCallbackExecute): the new items, record count and page.
//   RunningMode Client (2): the grid has every item; it pages and sorts in the browser and keeps its edits for the next
//     postback.
// A ButtonColumn's button posts back "c:{item}:{command}" (ItemCommand) in every mode. A CheckBoxColumn's check box
// changes its cell (posted with the next change). FullRowMode (data-eo-fullrow: the selected item's style): a click on
// a row selects its item. A grid without a height takes the height of its items.
// A control that owns the grid (the FileExplorer) may set g.onselect(item, values) and g.oncommand(row, command, item)
// (false: the grid does nothing more); its commands run through the grid's callback as "name|argument" (InternalCommand).
$$D{_fx_Grid}(a){this.d=a;};
$$D{_fx_GridColumn}(a){this.d=a;};
$$D{_fx_GridStyleSet}(a){this.d=a;};
$$L{_fx_Items}=$$L{_fx_Items}||function(a){this.d=a;};
$$D{_fx_eo_Grid_Dispatcher}(sender,gridId,action,arg){
  var g=$$G{g_Grids}[gridId];if(!g)return;
  if(action=='_Go'){
    if(arg<0)arg=parseInt(document.getElementById(gridId+'_gototb').value,10)-1;
    if(arg>=0&&arg<g.pages)g.go(arg);
  }
  else if(action=='cmd')g.command(arg[0],arg[1]);
};
$$D{_fx_eo_Grid_DoneCallback}(gridId,recordCount,itemCount,page,defValues,data,styles,types){
  var g=$$G{g_Grids}[gridId];if(!g)return;
  g.field('_defValues',defValues);g.field('_data',data);g.field('_styles',styles);g.field('_types',types);
  g.pages=g.pageSize>0?Math.max(1,Math.ceil(recordCount/g.pageSize)):1;
  g.page=g.shownPage=page;
  g.load();
};
$$V{g_Grids}={};
// The pager's links call VELTELIX.Web.linkClicked() as they are clicked (ahead of their javascript: href).
window.VELTELIX=window.VELTELIX||{};VELTELIX.Web=VELTELIX.Web||{};
VELTELIX.Web.linkClicked=function(){VELTELIX.Web.lastLinkClick=new Date();};
(function(){
  function decode(s){return s.replace(/!([0-4])/g,function(m,n){return n=='0'?'!':'"&<>'.charAt(n-1);});}
  function Grid(id){
    var self=this,element=document.getElementById(id);
    this.id=id;
    this.element=element;
    this.mode=parseInt(element.getAttribute('data-eo-mode')||'0',10);
    this.callback=element.getAttribute('data-eo-callback');
    this.pages=parseInt(element.getAttribute('data-eo-pages')||'1',10);
    this.page=this.shownPage=parseInt(element.getAttribute('data-eo-page')||'0',10);
    this.pageSize=parseInt(element.getAttribute('data-eo-pagesize')||'0',10);
    this.pager=(element.getAttribute('data-eo-pager')||'').split('\n');
    this.newItem=element.getAttribute('data-eo-newitem')=='1';
    this.fullRow=element.getAttribute('data-eo-fullrow');this.selected=-1;
    this.columns=[];
    var list=(element.getAttribute('data-eo-columns')||'').split('\n');
    for(var i=0;i<list.length;i++){var p=list[i].split('|');this.columns.push({kind:p[0],sort:parseInt(p[1],10),text1:p[2],text2:p[3],allowSort:p[4]=='1'});}
    for(this.rowCount=0;document.getElementById(id+'_i'+this.rowCount);this.rowCount++)(function(r){
      if(self.fullRow!=null)document.getElementById(id+'_i'+r).addEventListener('click',function(){self.select(r);});
    })(this.rowCount);
    this.autoHeight=!element.style.height;
    // the scrolling client area takes the grid's content area
    var client=document.getElementById(id+'_scrollClient');
    if(client){client.style.width='100%';client.style.height='100%';}
    // a click on the header of a column that allows sorting sorts the grid by that column
    for(var c=0;c<this.columns.length;c++)(function(c){
      var header=document.getElementById(id+'_c'+c);
      var kind=self.columns[c].kind;
      if(!header||!self.columns[c].allowSort)return;
      header.style.cursor='pointer';
      header.addEventListener('click',function(){self.sort(c);});
    })(c);
    this.load();
    $$G{g_States}.register(id,function(){return self.state();});
  }
  Grid.prototype.field=function(suffix,value){
    var f=document.getElementById(this.id+suffix);
    if(f&&value!=null)f.value=value;
    return f?f.value:null;
  };
  // (re)reads the items from the data field: the page's, or the callback's
  Grid.prototype.load=function(){
    this.rows=eval('('+decode(this.field('_data'))+')');
    this.changes=[];this.added=0;this.editRow=-1;this.selected=-1;
    this.show();
  };
  // the items shown: in Client mode those of the current page (without the deleted ones), else all
  Grid.prototype.show=function(){
    var list=[];
    for(var i=0;i<this.rows.length;i++)if(!this.rows[i].deleted)list.push(i);
    if(this.mode==2&&this.pageSize>0){
      this.pages=Math.max(1,Math.ceil(list.length/this.pageSize));
      if(this.page>=this.pages)this.page=this.pages-1;
      list=list.slice(this.page*this.pageSize,(this.page+1)*this.pageSize);
    }
    this.shown=list;
    for(var r=0;r<this.rowCount;r++)for(var c=0;c<this.columns.length;c++)this.fill(r,c);
    if(this.mode)this.showPager();
    this.paint();
    if(this.autoHeight){
      var header=document.getElementById(this.id+'_headerRow'),row=document.getElementById(this.id+'_i0');
      var rows=Math.min(this.rowCount,list.length+(this.newItem?1:0));
      document.getElementById(this.id+'_contentInner').style.height=((header?header.offsetHeight:0)+rows*(row?row.offsetHeight:0))+'px';
    }
  };
  // FullRowMode: the selected item's row shows the selected style
  Grid.prototype.paint=function(){
    if(this.fullRow==null)return;
    for(var r=0;r<this.rowCount;r++){
      var row=document.getElementById(this.id+'_i'+r);
      if(row.eoStyle==null)row.eoStyle=row.style.cssText;
      row.style.cssText=row.eoStyle+(this.shown[r]!=null&&this.shown[r]==this.selected?';cursor:default;'+(this.fullRow||'background-color:#316ac5;color:white;'):'');
    }
  };
  Grid.prototype.select=function(r){
    var m=this.shown[r];if(m==null||m==this.selected)return;
    this.selected=m;this.paint();
    if(this.onselect)this.onselect(m,this.rows[m]);
  };
  Grid.prototype.cell=function(r,c){
    var div=document.getElementById(this.id+'_i'+r+'_c'+c);
    return div?(div.firstElementChild||div):null;
  };
  Grid.prototype.text=function(v){
    if(v==null)return '';
    if(v instanceof Date)return (v.getMonth()+1)+'/'+v.getDate()+'/'+v.getFullYear();
    return String(v);
  };
  Grid.prototype.link=function(cell,r,text,cmd){
    var self=this,a=document.createElement('a');
    a.href='javascript:void(0)';a.innerHTML=text;
    a.addEventListener('click',function(e){e.preventDefault();self.command(r,cmd);});
    cell.innerHTML='';cell.appendChild(a);
  };
  // row r of the display: an item, the new item row (AllowNewItem: the row after the items) or an empty row
  Grid.prototype.fill=function(r,c){
    var cell=this.cell(r,c),col=this.columns[c],m=this.shown[r],edit=r==this.editRow;
    if(!cell)return;
    cell.textContent='';
    if(m==null&&!(this.newItem&&r==this.shown.length))return;
    var v=m==null?null:this.rows[m][c+3];
    if(col.kind=='e')this.link(cell,r,edit?col.text2:col.text1,edit?'Update':'Edit');
    else if(col.kind=='t'&&edit){
      cell.innerHTML='<input type="text" id="'+this.id+'_edit_'+c+'" style="width:95%" />';
      cell.firstChild.value=this.text(v);
    }
    else if(m==null)return;
    else if(col.kind=='c'){
      var self=this,box=document.createElement('input');box.type='checkbox';box.checked=v==1;
      box.addEventListener('change',function(){self.rows[m][c+3]=box.checked?1:0;self.changes.push('0|'+c+'|'+m+'|'+(box.checked?1:0));});
      cell.appendChild(box);
    }
    else if(col.kind=='d')this.link(cell,r,col.text1,'Delete');
    else if(col.kind=='b')this.link(cell,r,col.text1,col.text2);
    else cell.textContent=this.text(v);
  };
  // Edit shows text boxes in the row's text box cells; Update takes the changed cells (on the new item row: adds the
  // item); Delete deletes the item; a ButtonColumn's command posts back.
  Grid.prototype.command=function(r,cmd){
    var c,m=this.shown[r];
    if(this.oncommand&&this.oncommand(r,cmd,m)===false)return;
    if(cmd=='Edit'){
      var old=this.editRow;this.editRow=r;
      for(c=0;c<this.columns.length;c++){if(old>=0)this.fill(old,c);this.fill(r,c);}
    }
    else if(cmd=='Update'){
      if(m==null){
        m=this.rows.length;this.added++;
        var row=[null,null,null];for(c=0;c<this.columns.length;c++)row.push(null);
        this.rows.push(row);
      }
      for(c=0;c<this.columns.length;c++){
        var box=document.getElementById(this.id+'_edit_'+c);
        if(box&&(box.value!=this.text(this.rows[m][c+3])||m>=this.rows.length-this.added)){
          this.changes.push('0|'+c+'|'+m+'|'+box.value);
          this.rows[m][c+3]=box.value;
        }
      }
      this.editRow=-1;
      this.post();
    }
    else if(cmd=='Delete'){this.changes.push('2|'+m+'|1');this.rows[m].deleted=true;this.post();}
    else __doPostBack(this.element.getAttribute('data-eo-uid'),'c:'+m+':'+cmd);
  };
  Grid.prototype.sort=function(c){
    var order=this.columns[c].sort==1?2:1;
    this.changes.push('1|'+c+'|'+order);
    for(var k=0;k<this.columns.length;k++)this.columns[k].sort=k==c?order:0;
    if(this.mode==2){
      this.rows.sort(function(a,b){
        var x=a[c+3],y=b[c+3];
        var result=x==null?(y==null?0:-1):y==null?1:x<y?-1:x>y?1:0;
        return order==1?result:-result;
      });
    }
    this.post();
  };
  Grid.prototype.go=function(page){
    this.page=page;
    this.post();
  };
  Grid.prototype.state=function(){
    var st=$$G{g_States},children=[],changes=[];
    for(var i=0;i<this.changes.length;i++)changes.push(st.entry('a',this.changes[i]));
    if(changes.length)children.push(st.entry('changes','',changes));
    if(this.added)children.push(st.entry('n',this.added));
    if(this.page!=this.shownPage)children.push(st.entry('p',this.page));
    return st.entry(this.id,'',children);
  };
  // Client mode keeps the changes for the next postback; Callback mode runs the grid's callback; Server mode posts back
  Grid.prototype.post=function(){
    if(this.mode==2)this.show();
    else if(this.mode==1)eo_Callback(this.callback,'');
    else __doPostBack(this.element.getAttribute('data-eo-uid'),'');
  };
  // the page buttons (as App.Internal.PagerRenderer writes them): first and previous, the pager's pages, next and last
  Grid.prototype.showPager=function(){
    var holder=document.getElementById(this.id+'_pb');
    if(!holder||this.pageSize<=0)return;
    var self=this,p=this.pager,size=parseInt(p[0],10),total=this.pages,current=this.page;
    var first=Math.max(0,Math.min(current-Math.floor(size/2),total-size)),count=total-first,more=count>size;
    if(more)count=size;
    var row=document.createElement('tr');
    function button(html,page){
      var td=document.createElement('td');td.noWrap=true;
      if(page==null)td.innerHTML=html;
      else{
        var a=document.createElement('a');a.href='javascript:void(0)';a.innerHTML=html;
        a.addEventListener('click',function(e){e.preventDefault();VELTELIX.Web.linkClicked();self.go(page);});
        td.appendChild(a);
      }
      row.appendChild(td);
    }
    if(first>0){button(p[3],0);button(p[4],current-1);}
    for(var i=0;i<count;i++){var page=first+i;button((page==current?p[2]:p[1]).replace('{0}',page+1),page==current?null:page);}
    if(more){button(p[5],current+1);button(p[6],total-1);}
    var table=document.createElement('table');table.id=this.id+'_pbt';table.appendChild(row);
    holder.innerHTML='';holder.appendChild(table);
  };
  function start(){
    var list=document.querySelectorAll('input[id$="_defValues"]');
    for(var i=0;i<list.length;i++){
      var id=list[i].id.substring(0,list[i].id.length-'_defValues'.length);
      var g=$$G{g_Grids}[id];
      // a grid rendered again (a callback panel's content) starts again
      if(document.getElementById(id+'_table')&&(!g||!document.body.contains(g.element)))$$G{g_Grids}[id]=new Grid(id);
    }
  }
  $$G{g_Scans}.add(start);
})();
