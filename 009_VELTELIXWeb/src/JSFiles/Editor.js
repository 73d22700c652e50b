//alias=ed
// Editor, plainest form. The server (App.Internal.EditorAdapter) writes the editor's tool bars, an iframe "{id}_iframe"
// and the hidden field "{id}_hidden" holding the HTML ('<' '>' escaped as "!1" "!2", '!' as "!0": CharEscaper). The
// iframe becomes the editing area (designMode); on submit its HTML goes back into the hidden field and the editor
// registers an entry in the client states, so EditorAdapter.ApplyPostback reads it into Editor.Html. Tool bar buttons
// run the browser's editing commands; "SpellCheck" runs the editor's SpellChecker (SpellCheck.js).
// Dialogs: the editor's dialogs (VELTELIX.Web.Dialog controls the Editor builds for its tool bar commands, contents from
// EditorDialogContent) are listed in the define call's data [12] (DialogCommandData: command, dialog id, title, edit
// title, ...). Their command opens the dialog (its edit title when the selection is in a link / on an image / in a
// table), the dialog's buttons call eo_GetContainer(button, 'Editor').execDialogCommand(command, button, event) /
// .closeDialog(button, event), and the result goes into the edited HTML at the selection the editor had: a link, an
// anchor, an image, a table, pasted text; Find selects the next match (FindNext), replaces it (FindReplace) or all
// (FindReplaceAll). InsertEmoticon opens the emoticons of the editor's EmoticonSet (eo_emoticons, written by the
// server; images from the "emoticon" handler) under the tool bar: a click inserts one.
$$D{_fx_Editor}(a){this.d=a;};
$$D{_fx_EditorStyle}(a){this.d=a;};
$$D{_fx_EditorTabButtonStyles}(a){this.d=a;};
$$L{_fx_Items}=$$L{_fx_Items}||function(a){this.d=a;};
(function(){
  var states=$$G{g_States},editors={},data={};
  $$L{_fx_Editor}.prototype.init=function(obj){data[obj.id]=this.d||[];};
  function encode(h){return h.replace(/!/g,'!0').replace(/</g,'!1').replace(/>/g,'!2');}
  function decode(h){return h.replace(/!1/g,'<').replace(/!2/g,'>').replace(/!0/g,'!');}
  var commands={Bold:'bold',Italic:'italic',Underline:'underline',AlignLeft:'justifyLeft',AlignCenter:'justifyCenter',
    AlignRight:'justifyRight',AlignJustify:'justifyFull',BulletList:'insertUnorderedList',NumberedList:'insertOrderedList',
    Indent:'indent',Outdent:'outdent',Undo:'undo',Redo:'redo',Cut:'cut',Copy:'copy',Paste:'paste',
    SuperScript:'superscript',SubScript:'subscript',InsertLine:'insertHorizontalRule',ClearFormat:'removeFormat',RemoveLink:'unlink'};
  window.eo_EditorCommand=function(id,command){
    var e=editors[id];if(!e)return;
    if(dialogOf(e,command)){openDialog(e,command);return;}
    if(command=='InsertEmoticon'){emoticons(e);return;}
    if(command=='SpellCheck'){if(e.spellChecker&&window.eo_SpellCheck)eo_SpellCheck(e.spellChecker,e.doc.body);return;}
    if(command=='New'){e.doc.body.innerHTML='';return;}
    if(commands[command])e.doc.execCommand(commands[command],false,null);
  };
  function init(el){
    var id=el.id,hidden=document.getElementById(id+'_hidden'),iframe=document.getElementById(id+'_iframe');
    var ct=document.getElementById(id+'_ct');
    if(!hidden||!iframe)return;
    if(ct){ct.style.width='100%';ct.style.height='auto';ct.style.overflow='visible';}
    iframe.style.position='static';iframe.style.width='100%';iframe.style.height='150px';iframe.style.border='1px solid #c0c0c0';
    var doc=iframe.contentDocument;
    doc.open();doc.write('<html><body>'+decode(hidden.value)+'</body></html>');doc.close();
    doc.designMode='on';
    editors[id]={id:id,el:el,doc:doc,win:iframe.contentWindow,spellChecker:el.getAttribute('data-eo-spellchecker')};
    states.register(id,function(){hidden.value=encode(doc.body.innerHTML);return states.entry(id,'');});
  }
  function esc(t){return String(t).replace(/&/g,'&amp;').replace(/</g,'&lt;').replace(/>/g,'&gt;').replace(/"/g,'&quot;');}
  // the dialog of a command: [dialog id, title, edit title]
  function dialogOf(e,command){
    var list=(data[e.id]||[])[12]||[];
    for(var i=0;i+1<list.length;i+=4)if(list[i]==command)return [list[i+1],list[i+2],list[i+3]];
    return null;
  }
  function field(dialog,name){return dialog.querySelector('[name="'+name+'"]');}
  function value(dialog,name){var f=field(dialog,name);return f?f.value:'';}
  function dialogAround(node){
    while(node&&node.hasAttribute&&!node.hasAttribute('data-eo-dialog'))node=node.parentNode;
    return node&&node.hasAttribute?node:null;
  }
  function closest(node,tag){
    for(;node;node=node.parentNode)if(node.nodeName==tag)return node;
    return null;
  }
  // the element the dialog of a command edits (the link, image or table at the selection), if any
  function editedElement(e,command){
    var r=e.range;if(!r)return null;
    var node=r.startContainer;
    if(node.nodeType==1&&r.endOffset==r.startOffset+1&&node.childNodes[r.startOffset])node=node.childNodes[r.startOffset];
    var tag={InsertOrEditLink:'A',InsertOrEditAnchor:'A',InsertOrEditImage:'IMG',InsertOrEditTable:'TABLE'}[command];
    var found=tag&&closest(node,tag);
    return found&&e.doc.body.contains(found)?found:null;
  }
  function openDialog(e,command){
    var info=dialogOf(e,command),dialog=document.getElementById(info[0]);
    if(!dialog)return;
    var sel=e.doc.getSelection();
    if(sel.rangeCount&&e.doc.body.contains(sel.getRangeAt(0).startContainer))e.range=sel.getRangeAt(0).cloneRange();
    else{e.range=e.doc.createRange();e.range.selectNodeContents(e.doc.body);e.range.collapse(false);}
    var target=e.target=editedElement(e,command);
    var header=document.getElementById(info[0]+'_headerHtml');
    if(header&&(info[1]||info[2]))header.textContent=target?info[2]||info[1]:info[1];
    var inputs=dialog.querySelectorAll('input[type=text],textarea');
    for(var i=0;i<inputs.length;i++)inputs[i].value='';
    var set=function(name,v){var f=field(dialog,name);if(f&&v!=null)f.value=v;};
    if(command=='InsertOrEditLink'){
      set('eo_editor_insertlink_url',target?target.getAttribute('href'):'');
      set('eo_editor_insertlink_text',target?target.textContent:e.range.toString());
      set('eo_editor_insertlink_target',target?target.getAttribute('target'):'');
    }else if(command=='InsertOrEditAnchor'){
      set('eo_editor_insertanchor_name',target?target.getAttribute('name'):'');
      set('eo_editor_insertanchor_text',target?target.textContent:e.range.toString());
    }else if(command=='InsertOrEditImage'&&target){
      set('eo_editor_insertimage_url',target.getAttribute('src'));set('eo_editor_insertimage_desc',target.getAttribute('alt'));
      set('eo_editor_insertimage_width',target.getAttribute('width'));set('eo_editor_insertimage_height',target.getAttribute('height'));
    }else if(command=='InsertOrEditTable'&&target){
      set('eo_editor_table_rows',target.rows.length);set('eo_editor_table_cols',target.rows.length?target.rows[0].cells.length:0);
      set('eo_editor_table_width',target.style.width);set('eo_editor_table_height',target.style.height);
      set('eo_editor_table_bordersize',target.getAttribute('border'));set('eo_editor_table_bordercolor',target.style.borderColor);
      set('eo_editor_table_cellpadding',target.getAttribute('cellpadding'));set('eo_editor_table_cellspacing',target.getAttribute('cellspacing'));
      var collapse=field(dialog,'eo_editor_table_bordercollapse');if(collapse)collapse.checked=target.style.borderCollapse=='collapse';
    }else if(command=='Find')set('eo_editor_find_text',e.range.toString());
    eo_ShowDialog(info[0]);
    var first=dialog.querySelector('input[type=text],textarea');
    if(first)first.focus();
  }
  // puts the selection the editor had back and replaces it with the HTML
  function insert(e,html){
    e.win.focus();
    var sel=e.doc.getSelection();
    sel.removeAllRanges();sel.addRange(e.range);
    e.doc.execCommand('insertHTML',false,html);
  }
  function attrs(list){
    var s='';
    for(var i=0;i<list.length;i+=2)if(list[i+1])s+=' '+list[i]+'="'+esc(list[i+1])+'"';
    return s;
  }
  function setAttrs(node,list){
    for(var i=0;i<list.length;i+=2)if(list[i+1])node.setAttribute(list[i],list[i+1]);else node.removeAttribute(list[i]);
  }
  function applyTable(dialog,table){
    var n=function(name,d){var v=parseInt(value(dialog,name),10);return isNaN(v)?d:v;};
    var rows=Math.max(1,n('eo_editor_table_rows',2)),cols=Math.max(1,n('eo_editor_table_cols',2));
    setAttrs(table,['border',value(dialog,'eo_editor_table_bordersize'),'cellpadding',value(dialog,'eo_editor_table_cellpadding'),
      'cellspacing',value(dialog,'eo_editor_table_cellspacing')]);
    table.style.width=value(dialog,'eo_editor_table_width');table.style.height=value(dialog,'eo_editor_table_height');
    table.style.borderColor=value(dialog,'eo_editor_table_bordercolor');
    var collapse=field(dialog,'eo_editor_table_bordercollapse');
    table.style.borderCollapse=collapse&&collapse.checked?'collapse':'';
    if(!table.getAttribute('style'))table.removeAttribute('style');
    var body=table.tBodies[0]||table.appendChild(table.ownerDocument.createElement('tbody'));
    while(table.rows.length>rows)table.deleteRow(-1);
    while(table.rows.length<rows)body.insertRow(-1);
    for(var r=0;r<table.rows.length;r++){
      var row=table.rows[r];
      while(row.cells.length>cols)row.deleteCell(-1);
      while(row.cells.length<cols)row.insertCell(-1).innerHTML='&nbsp;';
    }
  }
  // Find: the text nodes of the document with their offsets in its whole text
  function texts(doc){
    var list=[],all='',w=doc.createTreeWalker(doc.body,NodeFilter.SHOW_TEXT,null,false),node;
    while((node=w.nextNode())){list.push([node,all.length]);all+=node.nodeValue;}
    return {list:list,text:all};
  }
  function offsetOf(t,node,offset){
    for(var i=0;i<t.list.length;i++)if(t.list[i][0]==node)return t.list[i][1]+offset;
    return node.nodeType==1&&node.childNodes.length==offset?t.text.length:0;
  }
  function pointAt(t,pos,end){
    for(var i=0;i<t.list.length;i++){
      var n=t.list[i],len=n[0].nodeValue.length;
      if(pos<n[1]+len||(end&&pos==n[1]+len))return [n[0],pos-n[1]];
    }
    return null;
  }
  function pattern(dialog,global){
    var what=value(dialog,'eo_editor_find_text').replace(/[.*+?^${}()|[\]\\]/g,'\\$&');
    var whole=field(dialog,'eo_editor_find_match_whole_word'),match=field(dialog,'eo_editor_find_match_case');
    if(whole&&whole.checked)what='\\b'+what+'\\b';
    return new RegExp(what,(match&&match.checked?'':'i')+(global?'g':''));
  }
  function findNext(e,dialog){
    if(!value(dialog,'eo_editor_find_text'))return false;
    var t=texts(e.doc),re=pattern(dialog,true),sel=e.doc.getSelection(),m,found=[];
    var dirs=dialog.querySelectorAll('[name="eo_editor_find_dir"]'),up=dirs.length&&dirs[0].checked;
    while((m=re.exec(t.text)))found.push([m.index,m.index+m[0].length]);
    if(!found.length)return false;
    var r=sel.rangeCount?sel.getRangeAt(0):null;
    var at=r?offsetOf(t,up?r.startContainer:r.endContainer,up?r.startOffset:r.endOffset):0,pick=null;
    for(var i=0;i<found.length;i++){
      if(!up&&found[i][0]>=at&&!pick)pick=found[i];
      if(up&&found[i][1]<=at)pick=found[i];
    }
    pick=pick||(up?found[found.length-1]:found[0]);
    var s=pointAt(t,pick[0],false),x=pointAt(t,pick[1],true),range=e.doc.createRange();
    range.setStart(s[0],s[1]);range.setEnd(x[0],x[1]);
    sel.removeAllRanges();sel.addRange(range);
    e.range=range.cloneRange();
    return true;
  }
  function editor(e){
    return {
      execDialogCommand:function(command,button){
        var dialog=dialogAround(button);
        if(!dialog)return;
        var target=e.target,v=function(name){return value(dialog,name);};
        if(command=='FindNext'){findNext(e,dialog);return;}
        if(command=='FindReplace'||command=='FindReplaceAll'){
          if(command=='FindReplaceAll'){
            var t=texts(e.doc),re=pattern(dialog,true);
            for(var i=0;i<t.list.length;i++)t.list[i][0].nodeValue=t.list[i][0].nodeValue.replace(re,function(){return v('eo_editor_replace_with');});
            return;
          }
          var sel=e.doc.getSelection();
          if(sel.rangeCount&&pattern(dialog,false).test(sel.toString())&&sel.toString().length){
            e.range=sel.getRangeAt(0);
            insert(e,esc(v('eo_editor_replace_with')));
          }
          findNext(e,dialog);
          return;
        }
        if(command=='InsertOrEditLink'){
          var link=['href',v('eo_editor_insertlink_url'),'target',v('eo_editor_insertlink_target')];
          if(target){setAttrs(target,link);if(v('eo_editor_insertlink_text'))target.textContent=v('eo_editor_insertlink_text');}
          else insert(e,'<a'+attrs(link)+'>'+esc(v('eo_editor_insertlink_text')||v('eo_editor_insertlink_url'))+'</a>');
        }else if(command=='InsertOrEditAnchor'){
          if(target){target.setAttribute('name',v('eo_editor_insertanchor_name'));if(v('eo_editor_insertanchor_text'))target.textContent=v('eo_editor_insertanchor_text');}
          else insert(e,'<a'+attrs(['name',v('eo_editor_insertanchor_name')])+'>'+esc(v('eo_editor_insertanchor_text'))+'</a>');
        }else if(command=='InsertOrEditImage'){
          var image=['src',v('eo_editor_insertimage_url'),'alt',v('eo_editor_insertimage_desc'),
            'width',v('eo_editor_insertimage_width'),'height',v('eo_editor_insertimage_height')];
          if(target)setAttrs(target,image);else insert(e,'<img'+attrs(image)+' />');
        }else if(command=='InsertOrEditTable'){
          var table=target||e.doc.createElement('table');
          applyTable(dialog,table);
          if(!target)insert(e,table.outerHTML);
        }else if(command=='Paste')insert(e,esc(v('eo_editor_paste_text')).replace(/\r?\n/g,'<br />'));
        eo_CloseDialog(dialog.id);
      },
      closeDialog:function(button){
        var dialog=dialogAround(button);
        if(dialog)eo_CloseDialog(dialog.id);
      },
      browseFile:function(){
        var explorer=(data[e.id]||[])[36];
        if(explorer)eo_ShowDialog(explorer);
      }
    };
  }
  $$D{_fx_eo_GetContainer}(node,type){
    for(;node&&node.getAttribute;node=node.parentNode){
      var e=node.hasAttribute('data-eo-'+type.toLowerCase())&&editors[node.id];
      if(e)return e.api||(e.api=editor(e));
    }
    return null;
  };
  window.eo_GetContainer=$$L{_fx_eo_GetContainer};
  // the emoticons of the editor's set under its tool bar; a click inserts one
  function emoticons(e){
    var d=data[e.id]||[],set=d[32]||'.',list=window.eo_emoticons&&eo_emoticons[set]||[];
    var box=document.getElementById(e.id+'_emoticons');
    if(!box){
      box=document.createElement('div');
      box.id=e.id+'_emoticons';
      box.style.cssText='display:none;background-color:white;border:1px solid #808080;padding:2px;width:200px';
      for(var i=0;i+1<list.length;i+=2){
        var img=document.createElement('img'),src='eo_web.ashx?id=emoticon&i='+encodeURIComponent(list[i]+(set=='.'?'':','+set));
        img.src=src;img.title=img.alt=list[i+1];
        img.style.cssText='width:19px;height:19px;cursor:pointer;border:1px solid #e0e0e0;margin:'+(d[28]==null?3:d[28])+'px';
        (function(src,name){img.addEventListener('click',function(){
          box.style.display='none';
          insert(e,'<img'+attrs(['src',src,'alt',name,'title',name])+' />');
        });})(src,list[i+1]);
        box.appendChild(img);
      }
      e.el.appendChild(box);
    }
    var sel=e.doc.getSelection();
    if(sel.rangeCount&&e.doc.body.contains(sel.getRangeAt(0).startContainer))e.range=sel.getRangeAt(0).cloneRange();
    else{e.range=e.doc.createRange();e.range.selectNodeContents(e.doc.body);e.range.collapse(false);}
    if(box.style.display=='block'){box.style.display='none';return;}
    var header=document.getElementById(e.id+'_header')||e.el;
    $$L{_fx_Popup_Place}(box,header.getBoundingClientRect(),6,0,0);
  }
  function start(){
    var list=document.querySelectorAll('[data-eo-editor]');
    for(var i=0;i<list.length;i++)if(!list[i].eoEditor){list[i].eoEditor=1;init(list[i]);}
  }
  $$G{g_Scans}.add(start);
})();
