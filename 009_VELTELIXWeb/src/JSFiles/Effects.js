//alias=e
// Effects, plainest form. _fx_Effect_Animate(element, to, duration, done) moves the element's numeric style properties
// (e.g. {left: 120, top: 40}, in pixels) from their current values to the given ones over duration milliseconds, then
// calls done. A new animation of an element stops the one it is running.
$$D{_fx_Effect_Animate}(el,to,duration,done){
  if(el.eoEffect)clearInterval(el.eoEffect);
  var from={},start=new Date().getTime();
  for(var k in to)from[k]=parseFloat(el.style[k])||0;
  function step(){
    var t=Math.min(1,(new Date().getTime()-start)/(duration||1));
    var f=t<1?(1-Math.cos(t*Math.PI))/2:1;
    for(var k in to)el.style[k]=Math.round(from[k]+(to[k]-from[k])*f)+'px';
    if(t<1)return;
    clearInterval(el.eoEffect);el.eoEffect=null;
    if(done)done();
  }
  el.eoEffect=setInterval(step,15);
  step();
};
