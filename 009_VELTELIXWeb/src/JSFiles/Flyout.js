//alias=fo
// Flyout, plainest form: the constructor of the define call the server writes (no client behaviour yet).
$$D{_fx_Flyout}(a){this.d=a;};
