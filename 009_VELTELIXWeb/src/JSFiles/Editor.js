//alias=ed
// Editor, plainest form. The server (App.Internal.EditorAdapter) writes the editor's tool bars, an iframe "{id}_iframe"
// and the hidden field "{id}_hidden" holding the HTML ('<' '>' escaped as "!1" "!2", '!' as "!0": CharEscaper). The
// iframe becomes the editing area (designMode); on submit its HTML goes back into the hidden field and the editor
// registers an entry in the client states, so EditorAdapter.ApplyPostback reads it into Editor.Html. Tool bar buttons
// run the browser's editing commands; "SpellCheck" runs the editor's SpellChecker (SpellCheck.js).
$$D{_fx_Editor}(a){this.d=a;};
$$D{_fx_EditorStyle}(a){this.d=a;};
$$D{_fx_EditorTabButtonStyles}(a){this.d=a;};
$$L{_fx_Items}=$$L{_fx_Items}||function(a){this.d=a;};
(function(){
  var states=$$G{g_States},editors={};
  function encode(h){return h.replace(/!/g,'!0').replace(/</g,'!1').replace(/>/g,'!2');}
  function decode(h){return h.replace(/!1/g,'<').replace(/!2/g,'>').replace(/!0/g,'!');}
  var commands={Bold:'bold',Italic:'italic',Underline:'underline',AlignLeft:'justifyLeft',AlignCenter:'justifyCenter',
    AlignRight:'justifyRight',AlignJustify:'justifyFull',BulletList:'insertUnorderedList',NumberedList:'insertOrderedList',
    Indent:'indent',Outdent:'outdent',Undo:'undo',Redo:'redo',Cut:'cut',Copy:'copy',Paste:'paste',
    SuperScript:'superscript',SubScript:'subscript',InsertLine:'insertHorizontalRule',ClearFormat:'removeFormat'};
  window.eo_EditorCommand=function(id,command){
    var e=editors[id];if(!e)return;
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
    editors[id]={doc:doc,spellChecker:el.getAttribute('data-eo-spellchecker')};
    states.register(id,function(){hidden.value=encode(doc.body.innerHTML);return states.entry(id,'');});
  }
  function start(){
    var list=document.querySelectorAll('[data-eo-editor]');
    for(var i=0;i<list.length;i++)if(!list[i].eoEditor){list[i].eoEditor=1;init(list[i]);}
  }
  $$G{g_Scans}.add(start);
})();
