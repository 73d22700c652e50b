//alias=cpc
// Captcha, plainest form. The server (App.Internal.CaptchaRenderer) writes the image "{id}_img" and the text box
// "{id}_i"; the entered text posts back as the captcha's entry of the client states ("1" + text, see
// CaptchaRenderer.ApplyPostback), where the validator compares it with the challenge's answer. The refresh link
// reloads the image, the audio link plays the spoken text (the image URL + "&a=1").
$$D{_fx_Captcha}(a){this.d=a;};
(function(){
  var states=$$G{g_States};
  window.eo_CaptchaDispatcher=function(id,command){
    var img=document.getElementById(id+'_img');
    if(!img)return;
    if(command=='refresh')img.src=img.src.replace(/&r=\d+$/,'')+'&r='+new Date().getTime();
    else if(command=='audio'&&window.Audio)new Audio(img.src.replace(/&r=\d+$/,'')+'&a=1').play();
  };
  function start(){
    var list=document.querySelectorAll('img[id$="_img"]');
    for(var i=0;i<list.length;i++){
      var id=list[i].id.substring(0,list[i].id.length-4);
      var input=document.getElementById(id+'_i');
      if(!input||input.eoCaptcha)continue;
      input.eoCaptcha=1;
      (function(id,input){states.register(id,function(){return states.entry(id,'1'+input.value);});})(id,input);
    }
  }
  $$G{g_Scans}.add(start);
})();
