/*
 * Stand-in for Windows CE's coredll: the two functions the program imports from it. This
 * machine has no Windows CE window manager, so GetForegroundWindow knows no window (the caller
 * then brings its own form forward). keybd_event hands the scroll keys (Page Up, Page Down, Up,
 * Down) to this X display through the XTest extension, loading libX11 and libXtst at run time;
 * with no display, or for any other key, it sends nothing.
 */
#include <stddef.h>
#include <dlfcn.h>

#define VK_PRIOR 0x21
#define VK_NEXT 0x22
#define VK_UP 0x26
#define VK_DOWN 0x28
#define KEYEVENTF_KEYUP 0x0002

/* X keysyms of the same keys (X11/keysymdef.h). */
#define XK_Prior 0xff55
#define XK_Next 0xff56
#define XK_Up 0xff52
#define XK_Down 0xff54

void *GetForegroundWindow(void)
{
    return NULL;
}

void keybd_event(unsigned char vk, unsigned char scan, int flags, int extraInfo)
{
    static void *x11, *xtst;
    void *(*openDisplay)(const char *);
    int (*closeDisplay)(void *);
    int (*flush)(void *);
    unsigned char (*keysymToKeycode)(void *, unsigned long);
    int (*fakeKeyEvent)(void *, unsigned int, int, unsigned long);
    unsigned long keysym;
    void *display;

    (void)scan;
    (void)extraInfo;
    switch (vk)
    {
    case VK_PRIOR: keysym = XK_Prior; break;
    case VK_NEXT: keysym = XK_Next; break;
    case VK_UP: keysym = XK_Up; break;
    case VK_DOWN: keysym = XK_Down; break;
    default: return;
    }
    if (x11 == NULL) x11 = dlopen("libX11.so.6", RTLD_NOW | RTLD_GLOBAL);
    if (xtst == NULL) xtst = dlopen("libXtst.so.6", RTLD_NOW);
    if (x11 == NULL || xtst == NULL) return;
    openDisplay = (void *(*)(const char *))dlsym(x11, "XOpenDisplay");
    closeDisplay = (int (*)(void *))dlsym(x11, "XCloseDisplay");
    flush = (int (*)(void *))dlsym(x11, "XFlush");
    keysymToKeycode = (unsigned char (*)(void *, unsigned long))dlsym(x11, "XKeysymToKeycode");
    fakeKeyEvent = (int (*)(void *, unsigned int, int, unsigned long))dlsym(xtst, "XTestFakeKeyEvent");
    if (!openDisplay || !closeDisplay || !flush || !keysymToKeycode || !fakeKeyEvent) return;
    display = openDisplay(NULL);
    if (display == NULL) return;
    /* A press, or a release when the flags say KEYEVENTF_KEYUP; CurrentTime is 0. */
    fakeKeyEvent(display, keysymToKeycode(display, keysym), (flags & KEYEVENTF_KEYUP) ? 0 : 1, 0);
    flush(display);
    closeDisplay(display);
}
