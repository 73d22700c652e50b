/*
 * Stand-in for the five Win32 exports VELTELIX.Pdf's GdiFontLoader calls to read the data of a
 * system font (user32: GetDC, ReleaseDC; gdi32: SelectObject, DeleteObject, GetFontData).
 * Mono on Linux has no GDI: here a "font handle" is what System.Drawing.Font.ToHfont() returns
 * under Mono (the libgdiplus GpFont), and GetFontData reads the font file that fontconfig picks
 * for the font's family and style - the file the font's glyphs come from on this machine.
 * Mapped for VELTELIX.Pdf.dll only, through VELTELIX.Pdf.dll.config (Mono dllmap).
 * Built by 001_Code/VELTELIX.Pdf.csproj with gcc (links libfontconfig, libgdiplus).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <fontconfig/fontconfig.h>

typedef void *GpFont;
typedef void *GpFontFamily;
extern int GdipGetFamily(GpFont font, GpFontFamily *family);
extern int GdipGetFamilyName(GpFontFamily family, uint16_t name[32], int language);
extern int GdipGetFontStyle(GpFont font, int *style);
extern int GdipDeleteFontFamily(GpFontFamily family);

#define GDI_ERROR 0xFFFFFFFFu
#define TAG_TTCF 0x66637474u /* 'ttcf' as GDI passes it (first byte lowest) */

typedef struct { void *font; } DeviceContext;
static DeviceContext screen_dc;

void *GetDC(void *window) { (void)window; return &screen_dc; }
int ReleaseDC(void *window, void *dc) { (void)window; (void)dc; return 1; }

void *SelectObject(void *dc, void *object)
{
    DeviceContext *context = (DeviceContext *)dc;
    void *previous = context->font;
    context->font = object;
    return previous;
}

/* The font handle belongs to System.Drawing.Font, which frees it when disposed. */
int DeleteObject(void *object) { (void)object; return 1; }

/* Reads the file of the font selected into the device context; NULL if there is none. */
static unsigned char *read_font_file(void *font, long *size)
{
    GpFontFamily family = NULL;
    uint16_t wide[32];
    char name[128];
    int style = 0, i, n = 0;
    FcPattern *pattern, *match;
    FcResult result;
    FcChar8 *file = NULL;
    unsigned char *data = NULL;
    FILE *input;

    if (font == NULL || GdipGetFamily(font, &family) != 0) return NULL;
    memset(wide, 0, sizeof(wide));
    GdipGetFamilyName(family, wide, 0);
    GdipGetFontStyle(font, &style);
    GdipDeleteFontFamily(family);
    for (i = 0; i < 32 && wide[i] != 0 && n < (int)sizeof(name) - 4; i++) {
        uint16_t c = wide[i];
        if (c < 0x80) name[n++] = (char)c;
        else if (c < 0x800) { name[n++] = (char)(0xC0 | (c >> 6)); name[n++] = (char)(0x80 | (c & 0x3F)); }
        else { name[n++] = (char)(0xE0 | (c >> 12)); name[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); name[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    name[n] = 0;

    pattern = FcPatternCreate();
    FcPatternAddString(pattern, FC_FAMILY, (const FcChar8 *)name);
    FcPatternAddInteger(pattern, FC_WEIGHT, (style & 1) ? FC_WEIGHT_BOLD : FC_WEIGHT_REGULAR);
    FcPatternAddInteger(pattern, FC_SLANT, (style & 2) ? FC_SLANT_ITALIC : FC_SLANT_ROMAN);
    FcConfigSubstitute(NULL, pattern, FcMatchPattern);
    FcDefaultSubstitute(pattern);
    match = FcFontMatch(NULL, pattern, &result);
    FcPatternDestroy(pattern);
    if (match == NULL) return NULL;
    if (FcPatternGetString(match, FC_FILE, 0, &file) == FcResultMatch && (input = fopen((const char *)file, "rb")) != NULL) {
        fseek(input, 0, SEEK_END);
        *size = ftell(input);
        fseek(input, 0, SEEK_SET);
        data = (unsigned char *)malloc(*size > 0 ? *size : 1);
        if (data != NULL && fread(data, 1, *size, input) != (size_t)*size) { free(data); data = NULL; }
        fclose(input);
    }
    FcPatternDestroy(match);
    return data;
}

static uint32_t be32(const unsigned char *p) { return ((uint32_t)p[0] << 24) | ((uint32_t)p[1] << 16) | ((uint32_t)p[2] << 8) | p[3]; }

/* GetFontData: table 0 = the whole font file, 'ttcf' = the whole collection file (GDI_ERROR if the
 * file is no collection), else the named sfnt table. Returns the byte count, or GDI_ERROR. */
uint32_t GetFontData(void *dc, uint32_t table, uint32_t offset, void *buffer, uint32_t length)
{
    DeviceContext *context = (DeviceContext *)dc;
    long size = 0;
    unsigned char *data = read_font_file(context ? context->font : NULL, &size);
    const unsigned char *start;
    uint32_t count, copied;

    if (data == NULL) return GDI_ERROR;
    start = data;
    count = (uint32_t)size;
    if (table == TAG_TTCF) {
        if (size < 4 || memcmp(data, "ttcf", 4) != 0) { free(data); return GDI_ERROR; }
    } else if (table != 0) {
        uint32_t tag = ((table & 0xFF) << 24) | ((table & 0xFF00) << 8) | ((table >> 8) & 0xFF00) | (table >> 24);
        uint32_t i, tables = size >= 12 ? ((uint32_t)data[4] << 8 | data[5]) : 0;
        count = 0;
        for (i = 0; i < tables && 12 + 16 * (i + 1) <= (uint32_t)size; i++) {
            const unsigned char *record = data + 12 + 16 * i;
            if (be32(record) == tag && be32(record + 8) + be32(record + 12) <= (uint32_t)size) {
                start = data + be32(record + 8);
                count = be32(record + 12);
                break;
            }
        }
        if (count == 0) { free(data); return GDI_ERROR; }
    }
    if (offset > count) { free(data); return GDI_ERROR; }
    count -= offset;
    if (buffer == NULL || length == 0) { free(data); return count; }
    copied = length < count ? length : count;
    memcpy(buffer, start + offset, copied);
    free(data);
    return copied;
}
