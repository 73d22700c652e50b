//alias=u
// StdUtils, plainest form: constructors the define calls of several controls share (their item collections).
$$D{_fx_Items}(a){this.d=a;};
