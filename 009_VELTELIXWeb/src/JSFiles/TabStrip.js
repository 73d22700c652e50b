//alias=ts
// TabStrip: clicking a tab selects it and shows its page (the PageView named by the tab, else the page of the same
// index) in the MultiPage the TabStrip names; the selection posts back with the next submit.
(function(){
  var nav=window.eo_nav;
  nav.each('TabStrip',function(control){
    var tabs=function(){return control.querySelectorAll('.eo_item');};
    var select=function(item){
      var list=tabs();
      for(var i=0;i<list.length;i++){list[i].removeAttribute('data-eo-sel');nav.setLook(list[i],'normal');}
      item.setAttribute('data-eo-sel','1');nav.setLook(item,'selected');
      var mpId=control.getAttribute('data-eo-multipage');
      if(mpId&&window.eo_multiPage)window.eo_multiPage.select(mpId,item.getAttribute('data-eo-pageview'),parseInt(item.getAttribute('data-eo-index'),10));
    };
    control.addEventListener('click',function(e){
      var item=nav.itemOf(control,e.target);if(!item)return;
      if(!nav.click(control,item,e))return;
      select(item);
      nav.activate(control,item);
    });
    $$G{g_States}.register(control.id,function(){
      var sel=control.querySelector('.eo_item[data-eo-sel="1"]');
      return $$G{g_States}.entry(control.id,sel?sel.getAttribute('data-eo-path'):'');
    });
  });
})();
