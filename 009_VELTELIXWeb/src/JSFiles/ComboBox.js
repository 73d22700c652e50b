//alias=cb
// ComboBox, plainest form. The server (App.Internal.ComboBoxRenderer) writes the text box (in "{id}_ta"), the drop
// down button "{id}_img" and the drop down "{id}_d" holding the DropDownTemplate. A click on the button opens the
// drop down; a click on an entry there takes its text. The text goes back as the control's entry of the posted
// client states: "icon|text" (ComboBox.WritePair). The box shows the text the define call sends ([1]: Text).
$$D{_fx_ComboBox}(a){this.d=a;};
(function(){
  $$L{_fx_ComboBox}.prototype.init=function(obj){
    var holder=document.getElementById(obj.id+'_ta'),box=holder&&holder.getElementsByTagName('input')[0];
    if(box&&this.d[1]!=null)box.value=this.d[1];
  };
  function ComboBox(id){
    var box=document.getElementById(id+'_ta').getElementsByTagName('input')[0];
    var button=document.getElementById(id+'_img'),drop=document.getElementById(id+'_d');
    box.style.width='95%';box.id=id+'_text';
    button.style.cursor='pointer';button.style.minWidth='14px';button.style.minHeight='14px';button.textContent='\u25BE';
    button.addEventListener('click',function(e){
      e.stopPropagation();
      if(drop.style.display=='none'){
        var r=box.getBoundingClientRect();
        drop.style.left=(r.left+window.pageXOffset)+'px';drop.style.top=(r.bottom+window.pageYOffset)+'px';
        document.body.appendChild(drop);drop.style.display='block';
      }
      else drop.style.display='none';
    });
    drop.addEventListener('click',function(e){
      var t=e.target;if(t==drop||t.children.length)return;
      box.value=t.textContent.trim();drop.style.display='none';
    });
    document.addEventListener('click',function(){drop.style.display='none';});
    $$G{g_States}.register(id,function(){return $$G{g_States}.entry(id,'|'+box.value);});
  }
  function start(){
    var list=document.querySelectorAll('div[id$="_img"]');
    for(var i=0;i<list.length;i++){
      var id=list[i].id.substring(0,list[i].id.length-4);
      if(document.getElementById(id+'_ta')&&document.getElementById(id+'_d')&&!list[i].eoComboBox)list[i].eoComboBox=new ComboBox(id);
    }
  }
  $$G{g_Scans}.add(start);
})();
