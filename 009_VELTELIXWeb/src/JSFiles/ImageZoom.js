//alias=iz
// ImageZoom, plainest form. The server (App.Internal.ImageZoomControl) writes the small image (carrying the big
// image's URL, data-eo-big) and the hidden zoom panel "{id}_zp" from its template ({var:big_image},
// {var:description}); a click on the small image shows the panel with the big image beside it, a click on the
// panel hides it.
$$D{_fx_ImageZoom}(a){this.d=a;};
(function(){
  function ImageZoom(image){
    var panel=document.getElementById(image.id+'_zp');if(!panel)return;
    var cell=panel.rows[0].cells[0],template=cell.innerHTML,shown=false;
    image.style.cursor='pointer';
    image.addEventListener('click',function(){
      cell.innerHTML=template.replace('{var:big_image}','<img id="'+image.id+'_big" src="'+image.getAttribute('data-eo-big')+'" alt="" />')
        .replace('{var:description}',image.alt||'');
      var r=image.getBoundingClientRect();
      panel.style.position='absolute';
      panel.style.left=(r.right+window.pageXOffset+8)+'px';panel.style.top=(r.top+window.pageYOffset)+'px';
      document.body.appendChild(panel);
      panel.style.display='';shown=true;
    });
    panel.addEventListener('click',function(){panel.style.display='none';shown=false;});
  }
  function start(){
    var list=document.querySelectorAll('img[data-eo-big]');
    for(var i=0;i<list.length;i++)if(!list[i].eoZoom){list[i].eoZoom=new ImageZoom(list[i]);}
  }
  $$G{g_Scans}.add(start);
})();
