/* Stand-in for the Win32 exports VELTELIX.Web.Design (006) calls on its jobs' paths under Mono on Linux, where
 * there is no user32/gdi32 (Mono maps gdi32 to libgdiplus, which lacks these exports). Built by 006's build with
 * gcc as libveltelix-win32.so and mapped from "user32.dll"/"User32"/"gdi32.dll" by the dllmap of
 * VELTELIX.Web.Design.exe.config. Each export does its work plainly:
 *   MessageBox        - no native dialog here: writes caption and text to stderr and answers with the box's
 *                       default button (MB_DEFBUTTON1..3 of the MB_OK.. button set), as pressing Enter would.
 *   GetActiveWindow   - no native window is active: NULL.
 *   SendMessage       - Mono's controls have no native window procedure to receive a message: 0 (not handled).
 *   TrackPopupMenu    - Mono's menus have no native menu behind them (Menu.Handle is 0), so there is none to show:
 *                       FALSE, nothing chosen (the grid column editor's Templates button then leaves the column as is).
 *   SetROP2, CreatePen, GetStockObject, SelectObject, DeleteObject, MoveToEx, LineTo
 *                     - line drawing on the "HDC" Mono's Graphics.GetHdc() hands out, which is libgdiplus'
 *                       GpGraphics, held busy until ReleaseHdc: LineTo releases it for the one GdipDrawLineI of
 *                       the selected pen's line and takes it again (the XOR raster operation has no libgdiplus
 *                       counterpart; the line is drawn in the pen's color).
 */
#include <stdio.h>
#include <stdlib.h>

/* ---- user32 ---- */

static const unsigned int buttonResults[6][3] = {
    {1, 1, 1},    /* MB_OK                -> IDOK */
    {1, 2, 2},    /* MB_OKCANCEL          -> IDOK, IDCANCEL */
    {3, 4, 5},    /* MB_ABORTRETRYIGNORE  -> IDABORT, IDRETRY, IDIGNORE */
    {6, 7, 2},    /* MB_YESNOCANCEL       -> IDYES, IDNO, IDCANCEL */
    {6, 7, 7},    /* MB_YESNO             -> IDYES, IDNO */
    {4, 2, 2},    /* MB_RETRYCANCEL       -> IDRETRY, IDCANCEL */
};

unsigned int MessageBox(void *owner, const char *text, const char *caption, unsigned int type)
{
    unsigned int buttons = type & 0xF;
    unsigned int defaultButton = (type & 0xF00) >> 8;
    if (buttons > 5)
        buttons = 0;
    if (defaultButton > 2)
        defaultButton = 0;
    fprintf(stderr, "[MessageBox] %s: %s\n", caption ? caption : "", text ? text : "");
    fflush(stderr);
    return buttonResults[buttons][defaultButton];
}

void *GetActiveWindow(void)
{
    return NULL;
}

long SendMessage(void *window, int message, long wParam, void *lParam)
{
    return 0;
}

int TrackPopupMenu(void *menu, unsigned int flags, int x, int y, int reserved, void *window, void *rect)
{
    return 0;
}

/* ---- gdi32 over libgdiplus ---- */

typedef struct { int kind; int style; int width; int color; } GdiObject;   /* kind 1 = pen, 2 = null brush */
typedef struct { void *hdc; int rop; GdiObject *pen; int x; int y; } DcState;

extern int GdipCreatePen1(unsigned int argb, float width, int unit, void **pen);
extern int GdipSetPenDashStyle(void *pen, int dashStyle);
extern int GdipDrawLineI(void *graphics, void *pen, int x1, int y1, int x2, int y2);
extern int GdipDeletePen(void *pen);
extern int GdipReleaseDC(void *graphics, void *hdc);
extern int GdipGetDC(void *graphics, void **hdc);

static DcState states[16];
static GdiObject nullBrush = {2, 0, 0, 0};

static DcState *StateOf(void *hdc)
{
    int i;
    for (i = 0; i < 16; i++)
        if (states[i].hdc == hdc)
            return &states[i];
    for (i = 0; i < 16; i++)
        if (states[i].hdc == NULL) {
            states[i].hdc = hdc;
            states[i].rop = 13; /* R2_COPYPEN */
            return &states[i];
        }
    return &states[0];
}

int SetROP2(void *hdc, int mode)
{
    DcState *s = StateOf(hdc);
    int old = s->rop;
    s->rop = mode;
    return old;
}

void *CreatePen(int style, int width, int color)
{
    GdiObject *pen = (GdiObject *)calloc(1, sizeof(GdiObject));
    pen->kind = 1;
    pen->style = style;
    pen->width = width < 1 ? 1 : width;
    pen->color = color;
    return pen;
}

void *GetStockObject(int index)
{
    return index == 5 ? &nullBrush : NULL;   /* NULL_BRUSH */
}

void *SelectObject(void *hdc, void *object)
{
    DcState *s = StateOf(hdc);
    GdiObject *o = (GdiObject *)object;
    void *old;
    if (o == NULL || o->kind != 1)
        return &nullBrush;   /* brushes: only the null brush is asked for */
    old = s->pen;
    s->pen = o;
    return old;
}

int DeleteObject(void *object)
{
    GdiObject *o = (GdiObject *)object;
    int i;
    if (o == NULL || o == &nullBrush)
        return o != NULL;
    for (i = 0; i < 16; i++)
        if (states[i].pen == o)
            states[i].pen = NULL;
    free(o);
    return 1;
}

void MoveToEx(void *hdc, int x, int y, int oldPoint)
{
    DcState *s = StateOf(hdc);
    s->x = x;
    s->y = y;
}

void LineTo(void *hdc, int x, int y)
{
    DcState *s = StateOf(hdc);
    void *pen = NULL;
    if (s->pen != NULL) {
        /* COLORREF 0x00BBGGRR -> ARGB 0xFFRRGGBB */
        unsigned int c = (unsigned int)s->pen->color;
        unsigned int argb = 0xFF000000u | ((c & 0xFF) << 16) | (c & 0xFF00) | ((c >> 16) & 0xFF);
        if (GdipCreatePen1(argb, (float)s->pen->width, 2 /* UnitPixel */, &pen) == 0) {
            GdipSetPenDashStyle(pen, s->pen->style);   /* PS_SOLID..PS_DASHDOTDOT = DashStyleSolid..DashDotDot */
            void *held = NULL;
            GdipReleaseDC(hdc, hdc);
            GdipDrawLineI(hdc, pen, s->x, s->y, x, y);
            GdipGetDC(hdc, &held);
            GdipDeletePen(pen);
        }
    }
    s->x = x;
    s->y = y;
}
