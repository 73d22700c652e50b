//alias=gd
// Grid, plainest form. The server (App.Internal.GridRenderer) writes the item rows as empty cell divs with ids
// "{grid}_i{row}_c{col}", the item values in the hidden field "{grid}_data" (rows [key,styleSet,deleted,v0,v1..])
// and, on the grid's element, the kinds of its columns (data-eo-columns, see Grid.AddAttributesToRender). This
// module fills the cells, and posts the client's changes back as the grid's entry of the posted client states
// (App.Internal.GridRenderer.ApplyPostback): children "changes" (0|col|row|value: cell edited, 1|col|order: column
// sorted, 2|row|1: item deleted) and "p" (the page to show), then posts the page back (__doPostBack).
$$D{_fx_Grid}(a){this.d=a;};
$$D{_fx_GridColumn}(a){this.d=a;};
$$D{_fx_GridStyleSet}(a){this.d=a;};
$$L{_fx_Items}=$$L{_fx_Items}||function(a){this.d=a;};
$$D{_fx_eo_Grid_Dispatcher}(sender,gridId,action,arg){
  var g=$$G{g_Grids}[gridId];if(!g)return;
  if(action=='_Go'){
    if(arg<0)arg=parseInt(document.getElementById(gridId+'_gototb').value,10)-1;
    if(arg>=0&&arg<g.pages)g.post(null,arg);
  }
  else if(action=='cmd')g.command(arg[0],arg[1]);
};
$$V{g_Grids}={};
// The pager's links call VELTELIX.Web.linkClicked() as they are clicked (ahead of their javascript: href).
window.VELTELIX=window.VELTELIX||{};VELTELIX.Web=VELTELIX.Web||{};
VELTELIX.Web.linkClicked=function(){VELTELIX.Web.lastLinkClick=new Date();};
(function(){
  function Grid(id){
    var self=this;
    this.id=id;
    this.element=document.getElementById(id);
    this.rows=eval('('+document.getElementById(id+'_data').value+')');
    this.pages=parseInt(this.element.getAttribute('data-eo-pages')||'1',10);
    this.columns=[];
    var list=(this.element.getAttribute('data-eo-columns')||'').split('\n');
    for(var i=0;i<list.length;i++){var p=list[i].split('|');this.columns.push({kind:p[0],sort:parseInt(p[1],10),text1:p[2],text2:p[3]});}
    this.changes=[];
    this.editRow=-1;
    // the scrolling client area takes the grid's content area
    var client=document.getElementById(id+'_scrollClient');
    if(client){client.style.width='100%';client.style.height='100%';}
    for(var r=0;r<this.rows.length;r++)for(var c=0;c<this.columns.length;c++)this.fill(r,c);
    // a click on a column header sorts the grid by that column
    for(var c=0;c<this.columns.length;c++)(function(c){
      var header=document.getElementById(id+'_c'+c);
      var kind=self.columns[c].kind;
      if(!header||kind=='e'||kind=='d'||kind=='b')return;
      header.style.cursor='pointer';
      header.addEventListener('click',function(){
        var order=self.columns[c].sort==1?2:1;
        self.changes.push('1|'+c+'|'+order);
        self.post(null,-1);
      });
    })(c);
    $$G{g_States}.register(id,function(){return self.state();});
  }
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
    a.href='javascript:void(0)';a.textContent=text;
    a.addEventListener('click',function(e){e.preventDefault();self.command(r,cmd);});
    cell.innerHTML='';cell.appendChild(a);
  };
  Grid.prototype.fill=function(r,c){
    var cell=this.cell(r,c),col=this.columns[c],v=this.rows[r][c+3];
    if(!cell)return;
    if(col.kind=='e')this.link(cell,r,r==this.editRow?col.text2:col.text1,r==this.editRow?'Update':'Edit');
    else if(col.kind=='d')this.link(cell,r,col.text1,'Delete');
    else if(col.kind=='b')this.link(cell,r,col.text1,col.text2);
    else if(col.kind=='t'&&r==this.editRow){
      cell.innerHTML='<input type="text" id="'+this.id+'_edit_'+c+'" style="width:95%" />';
      cell.firstChild.value=this.text(v);
    }
    else cell.textContent=this.text(v);
  };
  // Edit shows text boxes in the row's text box cells; Update posts the changed cells; Delete posts the deletion.
  Grid.prototype.command=function(r,cmd){
    var c;
    if(cmd=='Edit'){
      var old=this.editRow;this.editRow=r;
      for(c=0;c<this.columns.length;c++){if(old>=0)this.fill(old,c);this.fill(r,c);}
    }
    else if(cmd=='Update'){
      for(c=0;c<this.columns.length;c++){
        var box=document.getElementById(this.id+'_edit_'+c);
        if(box&&box.value!=this.text(this.rows[r][c+3]))this.changes.push('0|'+c+'|'+r+'|'+box.value);
      }
      this.editRow=-1;
      this.post(null,-1);
    }
    else if(cmd=='Delete'){this.changes.push('2|'+r+'|1');this.post(null,-1);}
    else this.post('c:'+r+':'+cmd,-1);
  };
  Grid.prototype.state=function(){
    var st=$$G{g_States},children=[],changes=[];
    for(var i=0;i<this.changes.length;i++)changes.push(st.entry('a',this.changes[i]));
    if(changes.length)children.push(st.entry('changes','',changes));
    if(this.page>=0)children.push(st.entry('p',this.page));
    return st.entry(this.id,'',children);
  };
  Grid.prototype.post=function(arg,page){
    this.page=page;
    __doPostBack(this.element.getAttribute('data-eo-uid'),arg||'');
  };
  function start(){
    var list=document.querySelectorAll('input[id$="_defValues"]');
    for(var i=0;i<list.length;i++){
      var id=list[i].id.substring(0,list[i].id.length-'_defValues'.length);
      if(document.getElementById(id+'_table')&&!$$G{g_Grids}[id])$$G{g_Grids}[id]=new Grid(id);
    }
  }
  $$G{g_Scans}.add(start);
})();
