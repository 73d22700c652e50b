//alias=cd
// Calendar, PopupCalendar and DatePicker, plainest form. The server (App.Internal.CalendarRenderer) writes the
// months as tables "_eo_{id}_month_{n}" of day cells; the control's element carries the first visible month, the
// first day of the week and the selected dates (Calendar.AddAttributesToRender). A click on a day selects it; the
// arrows show the previous/next month. The calendar's entry of the posted client states is
// "visibleDate|selectedDates" (App.Internal.CalendarRenderer.ApplyPostback); moving to another month posts back.
// A DatePicker's calendar pops up under its picker (text box and image) and writes the picked date into it.
$$D{_fx_Calendar}(a){this.d=a;};
$$D{_fx_PopupCalendar}(a){this.d=a;};
$$D{_fx_DatePicker}(a){this.d=a;};
(function(){
  function parse(s){if(!s)return null;var p=s.split(/[\/ :]/);return new Date(+p[0],+p[1]-1,+p[2]);}
  function str(d){return d.getFullYear()+'/'+(d.getMonth()+1)+'/'+d.getDate();}
  function pad(n,w){n=String(n);while(n.length<w)n='0'+n;return n;}
  function format(d,f){
    return f.replace(/yyyy|MM|M|dd|d/g,function(t){
      switch(t){case 'yyyy':return d.getFullYear();case 'MM':return pad(d.getMonth()+1,2);case 'M':return d.getMonth()+1;case 'dd':return pad(d.getDate(),2);default:return d.getDate();}
    });
  }
  function Calendar(element){
    var self=this,id=element.id;
    this.id=id;this.element=element;
    this.visible=parse(element.getAttribute('data-eo-visible'))||new Date();
    this.firstDay=parseInt(element.getAttribute('data-eo-firstday')||'0',10);
    this.selected=(element.getAttribute('data-eo-selected')||'').split(',').filter(function(x){return x;});
    this.format=element.getAttribute('data-eo-format');
    this.div=document.getElementById('_eo_'+id+'_div');
    this.cells=[];
    for(var n=0;;n++){
      var month=document.getElementById('_eo_'+id+'_month_'+n);if(!month)break;
      var first=new Date(this.visible.getFullYear(),this.visible.getMonth()+n,1);
      var start=new Date(first.getFullYear(),first.getMonth(),1-((first.getDay()-this.firstDay+7)%7));
      var days=month.querySelectorAll('td > div'),i=0;
      for(var k=0;k<days.length;k++)(function(cell,date){
        self.cells.push({cell:cell,date:date});
        cell.style.cursor='pointer';
        cell.addEventListener('click',function(e){e.stopPropagation();self.select(date);});
      })(days[k],new Date(start.getFullYear(),start.getMonth(),start.getDate()+(i++)));
    }
    this.mark();
    var arrows=[['_left_arrow',-1],['_right_arrow',1]];
    for(var a=0;a<arrows.length;a++)(function(suffix,step){
      var arrow=document.getElementById('_eo_'+id+suffix);
      if(arrow){arrow.style.cursor='pointer';arrow.addEventListener('click',function(e){
        e.stopPropagation();
        self.visible=new Date(self.visible.getFullYear(),self.visible.getMonth()+step,1);
        __doPostBack(self.element.getAttribute('data-eo-uid')||id,'scroll');
      });}
    })(arrows[a][0],arrows[a][1]);
    if(this.format){
      this.picker=document.getElementById('_eo_'+id+'_picker');
      var image=document.getElementById('_eo_'+id+'_popupimg');
      var open=function(e){e.stopPropagation();self.popup(true);};
      if(image){image.style.cursor='pointer';image.addEventListener('click',open);}
      if(this.picker)this.picker.addEventListener('click',open);
      document.addEventListener('click',function(){self.popup(false);});
      if(this.div)this.div.addEventListener('click',function(e){e.stopPropagation();});
    }
    $$G{g_States}.register(id,function(){return $$G{g_States}.entry(id,str(self.visible)+'|'+self.selected.join(','));});
  }
  Calendar.prototype.mark=function(){
    for(var i=0;i<this.cells.length;i++){
      var on=this.selected.indexOf(str(this.cells[i].date))>=0;
      this.cells[i].cell.style.backgroundColor=on?'#316ac5':'';
      this.cells[i].cell.style.color=on?'white':'';
    }
  };
  Calendar.prototype.select=function(date){
    this.selected=[str(date)];
    this.mark();
    if(this.format){
      if(this.picker)this.picker.value=format(date,this.format);
      this.popup(false);
    }
  };
  // the DatePicker's calendar shows under the picker
  Calendar.prototype.popup=function(show){
    if(!this.div)return;
    if(show){
      var r=this.element.getBoundingClientRect();
      this.div.style.left=(r.left+window.pageXOffset)+'px';
      this.div.style.top=(r.bottom+window.pageYOffset)+'px';
      document.body.appendChild(this.div);
    }
    this.div.style.display=show?'block':'none';
  };
  function start(){
    var list=document.querySelectorAll('[data-eo-firstday]');
    for(var i=0;i<list.length;i++)if(!list[i].eoCalendar)list[i].eoCalendar=new Calendar(list[i]);
  }
  $$G{g_Scans}.add(start);
})();
