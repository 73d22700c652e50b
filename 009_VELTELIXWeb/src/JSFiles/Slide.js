//alias=sd
// Slide, plainest form: the constructor of the define call the server writes (no client behaviour yet).
$$D{_fx_Slide}(a){this.d=a;};
