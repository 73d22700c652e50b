//alias=sc
// SpellChecker, plainest form. eo_SpellCheck(id, element) sends the element's text through the SpellChecker's callback
// (marker "{id}": data-eo-callback, data-eo-lang, data-eo-max): the parameter is settings, suggestion count, the text
// as a client state entry in base64 and the language, each 's'-escaped (CharEscaper: '!' -> "!0", 's' -> "!1") and
// joined by 's' (SpellCheckService.CheckSpelling). The answer lists [word, index, word number, suggestions]; each
// misspelt word of the element is marked (class eo_spell_error, its suggestions in data-eo-suggestions and the title).
// With a SpellCheckerDialog (marker data-eo-dialog) the dialog then walks through the marked words: the text panel shows
// the word in its text, the suggestion panel its suggestions (a click picks one for "Change to", a double click
// changes); Change / Change All put "Change to" in place of the word (of every mark of the word), Ignore Once / Ignore
// All drop the mark(s), Add to Dictionary sends the word through the callback (settings 'd': SpellChecker.CustomWord)
// and ignores it; after the last word, or on Close, the dialog closes and the remaining marks are dropped.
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
      var dialog=document.getElementById(marker.getAttribute('data-eo-dialog'));
      if(dialog)walk(marker,dialog,element);
    });
  };
  function unwrap(span){
    if(!span.parentNode)return;
    while(span.firstChild)span.parentNode.insertBefore(span.firstChild,span);
    span.parentNode.removeChild(span);
  }
  function part(dialog,name){return dialog.querySelector('[id$="_'+name+'"]');}
  function html(t){return String(t).replace(/&/g,'&amp;').replace(/</g,'&lt;').replace(/>/g,'&gt;');}
  function walk(marker,dialog,element){
    var current=null,textPanel=part(dialog,'TextPanel'),suggestions=part(dialog,'SuggestionPanel'),changeTo=part(dialog,'ChangeToText');
    function marks(word){
      var list=element.querySelectorAll('.eo_spell_error'),out=[];
      for(var i=0;i<list.length;i++)if(word==null||list[i].textContent==word)out.push(list[i]);
      return out;
    }
    function done(){
      marks().forEach(unwrap);
      eo_CloseDialog(dialog.id);
    }
    function next(){
      current=marks()[0];
      if(!current){done();return;}
      var word=current.textContent,text=element.textContent,at=0;
      var w=element.ownerDocument.createTreeWalker(element,NodeFilter.SHOW_TEXT,null,false),node;
      while((node=w.nextNode())&&!current.contains(node))at+=node.nodeValue.length;
      if(textPanel)textPanel.innerHTML=html(text.substring(Math.max(0,at-60),at))+'<span style="color:red;font-weight:bold">'+html(word)+'</span>'+
        html(text.substring(at+word.length,at+word.length+60));
      var list=(current.getAttribute('data-eo-suggestions')||'').split(',').filter(function(x){return x;});
      if(changeTo)changeTo.value=list[0]||word;
      if(suggestions){
        suggestions.innerHTML='';
        list.forEach(function(suggestion){
          var item=document.createElement('div');
          item.textContent=suggestion;item.style.cssText='color:black;cursor:pointer';
          item.addEventListener('mouseover',function(){if(item.style.backgroundColor=='')item.style.color='#316ac5';});
          item.addEventListener('mouseout',function(){if(item.style.backgroundColor=='')item.style.color='black';});
          item.addEventListener('click',function(){
            for(var i=0;i<suggestions.children.length;i++)suggestions.children[i].style.cssText='color:black;cursor:pointer';
            item.style.cssText='background-color:#316ac5;color:white;cursor:pointer';
            if(changeTo)changeTo.value=suggestion;
          });
          item.addEventListener('dblclick',function(){if(changeTo)changeTo.value=suggestion;change([current]);});
          suggestions.appendChild(item);
        });
      }
      eo_ShowDialog(dialog.id);
    }
    function change(list){
      var to=changeTo?changeTo.value:'';
      list.forEach(function(span){
        if(!span.parentNode)return;
        span.parentNode.replaceChild(span.ownerDocument.createTextNode(to),span);
      });
      next();
    }
    function ignore(list){list.forEach(unwrap);next();}
    var actions={
      ChangeButton:function(){change([current]);},
      ChangeAllButton:function(){change(marks(current.textContent));},
      IgnoreOnceButton:function(){ignore([current]);},
      IgnoreAllButton:function(){ignore(marks(current.textContent));},
      AddCustomButton:function(){
        var word=current.textContent;
        var parameter=[esc('d'),esc('0'),esc(btoa(states.entry('t',word,[]))),esc(marker.getAttribute('data-eo-lang')||'')].join('s');
        eo_Callback(marker.getAttribute('data-eo-callback'),parameter);
        ignore(marks(word));
      },
      CloseButton:done
    };
    if(!dialog.eoSpellDialog){
      dialog.eoSpellDialog=1;
      Object.keys(actions).forEach(function(name){
        var button=part(dialog,name);
        if(button)button.addEventListener('click',function(e){e.preventDefault();if(dialog.eoWalk)dialog.eoWalk[name]();});
      });
    }
    dialog.eoWalk=actions;
    next();
  }
})();
