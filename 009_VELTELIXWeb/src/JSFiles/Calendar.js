//alias=cd
// Calendar, PopupCalendar and DatePicker, plainest form. The server (App.Internal.CalendarRenderer) writes the
// months as tables "_eo_{id}_month_{n}" of day cells; the control's element carries the first visible month, the
// first day of the week, the selected dates, the days that cannot be selected, the multi-select modifier key, the
// title's format and the client id of its scroll callback (Calendar.AddAttributesToRender). A click on a day selects it
// (with the MultiSelectModifier key held: adds it to the selection or takes it out); disabled days (DisabledDates,
// DisableWeekendDays, out of MinValidDate..MaxValidDate, other months' days) show gray and cannot be selected. The
// arrows show the previous/next month: through the scroll callback (CalendarRenderer.OnScrollCallback writes the new
// months, DayRender included; the page stays), or with AutoPostbackOnScroll by a postback. The calendar's entry of the
// posted client states is "visibleDate|selectedDates" (App.Internal.CalendarRenderer.ApplyPostback). A DatePicker's
// calendar pops up under its picker (text box and image) and writes the picked date into it.
$$D{_fx_Calendar}(a){this.d=a;};
$$D{_fx_PopupCalendar}(a){this.d=a;};
$$D{_fx_DatePicker}(a){this.d=a;};
(function(){
  var keys=[null,'altKey','shiftKey','ctrlKey'];
  function parse(s){if(!s)return null;var p=s.split(/[\/ :]/);return new Date(+p[0],+p[1]-1,+p[2]);}
  function str(d){return d.getFullYear()+'/'+(d.getMonth()+1)+'/'+d.getDate();}
  function pad(n,w){n=String(n);while(n.length<w)n='0'+n;return n;}
  function format(d,f,names){
    return f.replace(/yyyy|yy|MMMM|MMM|MM|M|dd|d/g,function(t){
      switch(t){
        case 'yyyy':return d.getFullYear();case 'yy':return pad(d.getFullYear()%100,2);
        case 'MMMM':return names?names[d.getMonth()]:d.getMonth()+1;case 'MMM':return names?names[12+d.getMonth()]:d.getMonth()+1;
        case 'MM':return pad(d.getMonth()+1,2);case 'M':return d.getMonth()+1;case 'dd':return pad(d.getDate(),2);default:return d.getDate();
      }
    });
  }
  function Calendar(element){
    var self=this,id=element.id;
    this.id=id;this.element=element;
    this.visible=parse(element.getAttribute('data-eo-visible'))||new Date();
    this.firstDay=parseInt(element.getAttribute('data-eo-firstday')||'0',10);
    this.selected=(element.getAttribute('data-eo-selected')||'').split(',').filter(function(x){return x;});
    this.format=element.getAttribute('data-eo-format');
    this.key=keys[parseInt(element.getAttribute('data-eo-multi')||'0',10)];
    this.callback=element.getAttribute('data-eo-callback');
    this.title=(element.getAttribute('data-eo-title')||'').split('|');
    this.setDisabled(element.getAttribute('data-eo-disabled'));
    this.div=document.getElementById('_eo_'+id+'_div');
    this.wire();
    var arrows=[['_left_arrow',-1],['_right_arrow',1]];
    for(var a=0;a<arrows.length;a++)(function(suffix,step){
      var arrow=document.getElementById('_eo_'+id+suffix);
      if(arrow){arrow.style.cursor='pointer';arrow.addEventListener('click',function(e){e.stopPropagation();self.scroll(step);});}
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
  // "disabledDates|disableWeekendDays|min|max" (the page's attribute, or the scroll callback's data)
  Calendar.prototype.setDisabled=function(text){
    var p=(text||'|0||').split('|');
    this.disabled=p[0].split(',').filter(function(x){return x;});
    this.weekend=p[1]=='1';this.min=parse(p[2]);this.max=parse(p[3]);
  };
  // the day cells of the months shown (those of the page: "_month_{n}", or of a scroll callback: "_dv_{n}")
  Calendar.prototype.wire=function(){
    var self=this,id=this.id;
    this.cells=[];
    for(var n=0;;n++){
      var month=document.getElementById('_eo_'+id+'_month_'+n)||document.getElementById('_eo_'+id+'_dv_'+n);if(!month)break;
      var first=new Date(this.visible.getFullYear(),this.visible.getMonth()+n,1);
      var start=new Date(first.getFullYear(),first.getMonth(),1-((first.getDay()-this.firstDay+7)%7));
      var days=month.querySelectorAll('td > div'),i=0;
      for(var k=0;k<days.length;k++)(function(cell,date){
        var off=date.getMonth()!=first.getMonth()||self.disabled.indexOf(str(date))>=0||(self.weekend&&(date.getDay()==0||date.getDay()==6))||
          (self.min&&date<self.min)||(self.max&&date>self.max);
        self.cells.push({cell:cell,date:date});
        if(off){cell.style.color='gray';return;}
        cell.style.cursor='pointer';
        cell.addEventListener('click',function(e){e.stopPropagation();self.select(date,e);});
      })(days[k],new Date(start.getFullYear(),start.getMonth(),start.getDate()+(i++)));
    }
    this.mark();
  };
  Calendar.prototype.mark=function(){
    for(var i=0;i<this.cells.length;i++){
      var on=this.selected.indexOf(str(this.cells[i].date))>=0;
      this.cells[i].cell.style.backgroundColor=on?'#316ac5':'';
      if(this.cells[i].cell.style.color!='gray')this.cells[i].cell.style.color=on?'white':'';
    }
  };
  Calendar.prototype.select=function(date,e){
    var at=this.selected.indexOf(str(date));
    if(!this.format&&this.key&&e&&e[this.key]){if(at>=0)this.selected.splice(at,1);else this.selected.push(str(date));}
    else this.selected=[str(date)];
    this.mark();
    if(this.format){
      if(this.picker)this.picker.value=format(date,this.format,this.title.length>=26?this.title.slice(2):null);
      this.popup(false);
    }
  };
  // the previous/next month: through the scroll callback (the page stays), else by a postback
  Calendar.prototype.scroll=function(step){
    var self=this;
    this.visible=new Date(this.visible.getFullYear(),this.visible.getMonth()+step,1);
    if(!this.callback){__doPostBack(this.element.getAttribute('data-eo-uid')||this.id,'scroll');return;}
    eo_Callback(this.callback,str(this.visible),function(extra,output){
      var body=document.getElementById('_eo_'+self.id+'_bodyDiv');
      if(body&&output!=null)body.innerHTML=output;
      self.setDisabled(extra);
      self.element.setAttribute('data-eo-visible',str(self.visible));
      var text=document.getElementById('_eo_'+self.id+'_title_text'),t=self.title;
      if(text&&t.length>=26){
        var last=new Date(self.visible.getFullYear(),self.visible.getMonth()+self.months()-1,1),names=t.slice(2);
        text.textContent=format(self.visible,t[0],names)+(self.months()>1?' '+t[1]+' '+format(last,t[0],names):'');
      }
      self.wire();
    });
  };
  Calendar.prototype.months=function(){
    for(var n=0;document.getElementById('_eo_'+this.id+'_month_'+n)||document.getElementById('_eo_'+this.id+'_dv_'+n);n++);
    return n;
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
