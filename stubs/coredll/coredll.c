/*
 * Stand-in for Windows CE's coredll: the two functions the program imports from it. This
 * machine has no Windows CE window manager nor its keyboard driver, so GetForegroundWindow
 * knows no window (the caller then brings its own form forward) and keybd_event sends nothing.
 */
#include <stddef.h>

void *GetForegroundWindow(void)
{
    return NULL;
}

void keybd_event(unsigned char vk, unsigned char scan, int flags, int extraInfo)
{
    (void)vk;
    (void)scan;
    (void)flags;
    (void)extraInfo;
}
