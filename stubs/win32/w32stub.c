/* Stand-in for the Win32 entry points the code imports (user32, kernel32, gdi32), which do not exist on
   Linux: each call is forwarded to a handler the host registers, or answers 0. Built by the build (gcc). */
#include <stdint.h>
#include <stdio.h>
#include <sys/mman.h>
typedef intptr_t IP;
/* managed callbacks registered at startup */
typedef IP (*cb_send_t)(IP hwnd, uint32_t msg, IP w, IP l);
typedef IP (*cb_hwnd_t)(IP hwnd);
typedef int (*cb_rel_t)(IP hwnd, IP hdc);
typedef IP (*cb_anc_t)(IP hwnd, uint32_t flags);
typedef uint32_t (*cb_pixel_t)(IP hdc, int x, int y, uint32_t color);
typedef IP (*cb_setparent_t)(IP child, IP parent);
static cb_send_t g_send, g_post;
static cb_hwnd_t g_getdc, g_getwindowdc, g_getparent;
static cb_anc_t g_getancestor;
static cb_pixel_t g_setpixel;
static cb_rel_t  g_releasedc;
static cb_setparent_t g_setparent;

void w32stub_register(cb_send_t send, cb_send_t post, cb_hwnd_t getdc, cb_hwnd_t getwindowdc,
                      cb_rel_t releasedc, cb_hwnd_t getparent, cb_anc_t getancestor, cb_pixel_t setpixel,
                      cb_setparent_t setparent) {
  g_send = send; g_post = post; g_getdc = getdc; g_getwindowdc = getwindowdc;
  g_releasedc = releasedc; g_getparent = getparent; g_getancestor = getancestor; g_setpixel = setpixel;
  g_setparent = setparent;
}
/* Memory below 2 GB, for answers the code reads back through a 32-bit int (e.g. a string address). */
void* w32stub_lowmem(size_t size) {
  void* p = mmap(0, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
  return p == MAP_FAILED ? 0 : p;
}

/* user32 */
IP  GetParent(IP h)                 { return g_getparent ? g_getparent(h) : 0; }
IP  SendMessageW(IP h, uint32_t m, IP w, IP l) { return g_send ? g_send(h, m, w, l) : 0; }
int PostMessageW(IP h, uint32_t m, IP w, IP l) { return g_post ? (int)g_post(h, m, w, l) : 0; }
IP  GetAncestor(IP h, uint32_t flags) { return g_getancestor ? g_getancestor(h, flags) : 0; }
int32_t SetWindowLongW(IP h, int idx, int32_t v) { return 0; }
int InvalidateRect(IP h, void* rect, int erase) { return 1; }
int IsWindow(IP h)                  { return h != 0; }
IP  SetParent(IP child, IP parent)  { return g_setparent ? g_setparent(child, parent) : 0; }
IP  GetWindowDC(IP h)               { return g_getwindowdc ? g_getwindowdc(h) : 0; }
IP  GetDC(IP h)                     { return g_getdc ? g_getdc(h) : 0; }
int ReleaseDC(IP h, IP hdc)         { return g_releasedc ? g_releasedc(h, hdc) : 0; }
/* kernel32 */
int CloseHandle(IP h)               { return 1; }
/* gdi32 */
uint32_t SetPixel(IP hdc, int x, int y, uint32_t color) { return g_setpixel ? g_setpixel(hdc, x, y, color) : (uint32_t)-1; }
