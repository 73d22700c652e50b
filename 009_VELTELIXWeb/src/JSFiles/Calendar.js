//alias=cd
// Calendar, PopupCalendar and DatePicker, plainest form (see App.Internal.CalendarRenderer for the markup).
$$D{_fx_Calendar}(a){this.d=a;};
$$D{_fx_PopupCalendar}(a){this.d=a;};
$$D{_fx_DatePicker}(a){this.d=a;};
