/* Stand-in for the Windows user interface's FindWindow and PostMessage. The windows are the
 * entries $Window.<class>=<title> of the tag store; a window's handle is 0x10000 plus the line of
 * its entry. A posted message is recorded as $Posted.<class>=<msg>,<wParam>,<lParam>. */
#include "store.h"
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

#define HANDLE_BASE 0x10000

EXPORT intptr_t FindWindow(const char *class_name, const char *window_name)
{
    char name[512], title[1024];
    int line;
    if (!class_name)
        return 0;
    snprintf(name, sizeof name, "$Window.%s", class_name);
    line = store_find_line(name);
    if (!line || !store_line(line, name, sizeof name, title, sizeof title)
        || (window_name && strcasecmp(title, window_name) != 0))
        return 0;
    return HANDLE_BASE + line;
}

EXPORT intptr_t PostMessage(intptr_t hwnd, int msg, int wparam, intptr_t lparam)
{
    char name[512], title[1024], posted[600], message[96];
    if (hwnd <= HANDLE_BASE || hwnd - HANDLE_BASE > 0x7fffffff
        || !store_line((int)(hwnd - HANDLE_BASE), name, sizeof name, title, sizeof title)
        || strncasecmp(name, "$Window.", 8) != 0)
        return 0;
    snprintf(posted, sizeof posted, "$Posted.%s", name + 8);
    snprintf(message, sizeof message, "%d,%d,%ld", msg, wparam, (long)lparam);
    return store_set(posted, message) ? 1 : 0;
}
