//alias=sp
// Splitter, plainest form. The server (App.Internal.SplitButton) writes the splitter as a table "{id}_t": the left
// (top) pane, the split bar cell "{id}_b", the right (bottom) pane; each pane is a div. Dragging the bar resizes the
// two panes (their sum stays); the pane sizes post back as the splitter's entry of the client states: children "0"
// and "1" = "state|size|width|height" (SplitButton.ApplyPostback -> SplitterPane.InitialSize / SetSize).
$$D{_fx_Splitter}(a){this.d=a;};
(function(){
  function init(bar){
    var id=bar.id.substring(0,bar.id.length-2);
    var table=document.getElementById(id+'_t');
    if(!table)return;
    var cells=[],rows=table.rows;
    for(var r=0;r<rows.length;r++)for(var c=0;c<rows[r].cells.length;c++)if(rows[r].cells[c]!==bar)cells.push(rows[r].cells[c]);
    if(cells.length<2)return;
    var left=cells[0].firstElementChild,right=cells[1].firstElementChild;
    if(!left||!right)return;
    var vertical=bar.parentNode===cells[0].parentNode;
    var size=vertical?'width':'height',offset=vertical?'offsetWidth':'offsetHeight';
    bar.style[size]='6px';
    if(vertical)bar.style.minWidth='6px';else bar.style.height='6px';
    bar.style.background='#c0c0c0';
    bar.style.cursor=vertical?'col-resize':'row-resize';
    var drag=null;
    bar.addEventListener('mousedown',function(e){
      drag={start:vertical?e.clientX:e.clientY,left:left[offset],right:right[offset]};
      e.preventDefault();
    });
    document.addEventListener('mousemove',function(e){
      if(!drag)return;
      var d=(vertical?e.clientX:e.clientY)-drag.start;
      var total=drag.left+drag.right;
      var l=Math.max(0,Math.min(total,drag.left+d));
      left.style[size]=l+'px';right.style[size]=(total-l)+'px';
    });
    document.addEventListener('mouseup',function(){drag=null;});
    var states=$$G{g_States};
    states.register(id,function(){
      function pane(n,el){return states.entry(n,'0|'+el[offset]+'|'+el.offsetWidth+'|'+el.offsetHeight);}
      return states.entry(id,'',[pane('0',left),pane('1',right)]);
    });
  }
  function start(){
    var list=document.querySelectorAll('td[id$="_b"]');
    for(var i=0;i<list.length;i++)if(!list[i].eoSplitter){list[i].eoSplitter=1;init(list[i]);}
  }
  $$G{g_Scans}.add(start);
})();
