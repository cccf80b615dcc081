/* Stand-in for the host's native entry points (acdb24.dll, accore.dll, urlmon.dll): not the real host.
 * Built into libacadnative.so; Telrarex.dll.config maps the add-in's DllImports (decorated names) here.
 * What needs the drawing or the command line is answered by the managed stand-in (Host/Native.cs),
 * which registers its callbacks with set_callbacks when acad.exe starts. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16; /* the add-in's LPWStr: UTF-16 */

typedef wchar16 *(*arrow_name_fn)(void *id);
typedef int (*arrow_id_fn)(const wchar16 *name, void **id, void *db);
typedef int (*edit_mtext_fn)(void *mtext, int useNewUI, int allowTabs);
typedef int (*colors_fn)(uint32_t *model, uint32_t *layout);

static arrow_name_fn cb_arrow_name;
static arrow_id_fn cb_arrow_id;
static edit_mtext_fn cb_edit_mtext;
static colors_fn cb_colors;

/* Called once by the managed stand-in at start. */
void set_callbacks(arrow_name_fn name, arrow_id_fn id, edit_mtext_fn edit, colors_fn colors)
{
    cb_arrow_name = name; cb_arrow_id = id; cb_edit_mtext = edit; cb_colors = colors;
}

/* AcDmUtil::globalArrowName(AcDbObjectId): the global name of the arrowhead block whose id (its
 * stub pointer, ObjectId.OldIdPtr) is given. The string is malloc'ed: the caller's marshaller frees it. */
wchar16 *globalArrowName(void *id)
{
    return cb_arrow_name ? cb_arrow_name(id) : NULL;
}

/* AcDmUtil::getArrowId(const ACHAR*, AcDbObjectId&, AcDbDatabase*): the arrowhead block of a name,
 * created in the drawing when it is a predefined arrow that is missing; db NULL = working database.
 * Returns an ErrorStatus (0 = eOk, 179 = eNotInitializedYet when nothing answers). */
int getArrowId(const wchar16 *name, void **id, void *db)
{
    return cb_arrow_id ? cb_arrow_id(name, id, db) : 179;
}

/* acedEditMTextInteractive(AcDbMText*, bool, bool): edits the text of the MText whose native object
 * is given; the stand-in's editor reads one input line. 0 = done, -1 = cancelled, -2 = error. */
int acedEditMTextInteractive(void *mtext, int useNewUI, int allowTabs)
{
    return cb_edit_mtext ? cb_edit_mtext(mtext, useNewUI, allowTabs) : -2;
}

/* AcColorSettings as the add-in declares it (UpgradeHelper.AcColorSettings): 110 four-byte fields. */
enum { MODEL_BK, LAYOUT_BK, PAPER_BK, PARALLEL_BK, BEDIT_BK, CMDLINE_BK, PLOTPREV_BK, COLOR_FIELDS = 110 };
typedef struct { uint32_t field[COLOR_FIELDS]; } AcColorSettings;

/* acedGetCurrentColors(AcColorSettings*): the host's display colours (0x00BBGGRR). The background
 * colours come from the host's settings; the others (cursor, tooltips, glyphs...) are left 0. */
int acedGetCurrentColors(AcColorSettings *cs)
{
    uint32_t model, layout;
    if (!cs || !cb_colors || !cb_colors(&model, &layout)) return 0;
    memset(cs, 0, sizeof *cs);
    cs->field[MODEL_BK] = cs->field[PARALLEL_BK] = cs->field[BEDIT_BK] = model;
    cs->field[LAYOUT_BK] = layout;
    cs->field[PAPER_BK] = cs->field[PLOTPREV_BK] = cs->field[CMDLINE_BK] = 0xFFFFFF;
    return 1;
}

static int starts_nocase(const unsigned char *p, size_t n, const char *s)
{
    size_t k = strlen(s);
    if (n < k) return 0;
    for (size_t i = 0; i < k; i++)
        if ((p[i] >= 'A' && p[i] <= 'Z' ? p[i] + 32 : p[i]) != (unsigned char)s[i]) return 0;
    return 1;
}

static const char *sniff(const unsigned char *p, size_t n)
{
    static const char *html[] = { "<!doctype html", "<html", "<head", "<title", "<body", "<script", "<table",
                                  "<a href", "<font", "<pre", "<p>", "<br", "<div", NULL };
    while (n > 0 && p[n - 1] == 0) n--;            /* the caller pads short content with zeros */
    if (n >= 2 && ((p[0] == 0xFF && p[1] == 0xFE) || (p[0] == 0xFE && p[1] == 0xFF))) return "text/plain";
    if (n >= 3 && p[0] == 0xEF && p[1] == 0xBB && p[2] == 0xBF) { p += 3; n -= 3; }
    if (starts_nocase(p, n, "{\\rtf")) return "text/richtext";
    size_t i = 0;
    while (i < n && (p[i] == ' ' || p[i] == '\t' || p[i] == '\r' || p[i] == '\n')) i++;
    if (starts_nocase(p + i, n - i, "<?xml")) return "text/xml";
    for (size_t j = 0; j < n; j++)
        if (p[j] == '<')
            for (const char **t = html; *t; t++)
                if (starts_nocase(p + j, n - j, *t)) return "text/html";
    for (size_t j = 0; j < n; j++)
        if (p[j] < 0x20 && p[j] != '\t' && p[j] != '\n' && p[j] != '\r' && p[j] != '\f' && p[j] != 0x1A)
            return "application/octet-stream";
    return "text/plain";
}

/* urlmon FindMimeFromData: the MIME type of the data in the buffer (RTF, XML, HTML, plain text, else
 * binary), written to *mimeOut as a UTF-16 string allocated like CoTaskMemAlloc (malloc under Mono),
 * which the caller frees with Marshal.FreeCoTaskMem. The URL and the proposed type (NULL from the
 * add-in) are not used. Returns S_OK, E_INVALIDARG or E_OUTOFMEMORY. */
uint32_t FindMimeFromData(uint32_t pBC, const void *url, const unsigned char *buffer, uint32_t size,
                          const void *mimeProposed, uint32_t flags, wchar16 **mimeOut, uint32_t reserved)
{
    (void)pBC; (void)url; (void)mimeProposed; (void)flags; (void)reserved;
    if (!mimeOut || (!buffer && size)) return 0x80070057u;
    const char *mime = sniff(buffer, buffer ? size : 0);
    size_t k = strlen(mime);
    wchar16 *out = malloc((k + 1) * sizeof(wchar16));
    if (!out) return 0x8007000Eu;
    for (size_t i = 0; i <= k; i++) out[i] = (unsigned char)mime[i];
    *mimeOut = out;
    return 0;
}
