//alias=sc
// SpellChecker, plainest form. eo_SpellCheck(id, element) sends the element's text through the SpellChecker's callback
// (marker "{id}": data-eo-callback, data-eo-lang, data-eo-max): the parameter is settings, suggestion count, the text
// as a client state entry in base64 and the language, each 's'-escaped (CharEscaper: '!' -> "!0", 's' -> "!1") and
// joined by 's' (SpellCheckService.CheckSpelling). The answer lists [word, index, word number, suggestions]; each
// misspelt word of the element is marked (class eo_spell_error, its suggestions in data-eo-suggestions and the title).
$$D{_fx_SpellChecker}(a){this.d=a;};
$$D{_fx_SpellCheckerDialog}(a){this.d=a;};
(function(){
  var states=$$G{g_States};
  function esc(s){return String(s).replace(/!/g,'!0').replace(/s/g,'!1');}
  function mark(element,errors){
    var doc=element.ownerDocument;
    errors.forEach(function(err){
      var word=err[0],suggestions=err[3]||[];
      var walker=doc.createTreeWalker(element,NodeFilter.SHOW_TEXT,null,false),node;
      while((node=walker.nextNode())){
        var i=node.nodeValue.indexOf(word);
        if(i<0||(node.parentNode.className=='eo_spell_error'))continue;
        var rest=node.splitText(i);rest.splitText(word.length);
        var span=doc.createElement('span');
        span.className='eo_spell_error';span.style.cssText='color:red;background-color:yellow';
        span.setAttribute('data-eo-suggestions',suggestions.join(','));span.title=suggestions.join(', ');
        rest.parentNode.replaceChild(span,rest);span.appendChild(rest);
        break;
      }
    });
  }
  window.eo_SpellCheck=function(id,element){
    var marker=document.getElementById(id);if(!marker||!window.eo_Callback)return;
    var text=element.innerText||element.textContent||'';
    var entry=btoa(states.entry('t',text,[]));
    var parameter=[esc(''),esc(marker.getAttribute('data-eo-max')||'5'),esc(entry),esc(marker.getAttribute('data-eo-lang')||'')].join('s');
    eo_Callback(marker.getAttribute('data-eo-callback'),parameter,function(data){
      var errors=data?Function('return '+data)():[];
      mark(element,errors||[]);
      marker.setAttribute('data-eo-checked',String((errors||[]).length));
    });
  };
})();
