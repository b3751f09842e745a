/* Stand-in for the runtime's ItCommonUI.dll: the runtime's version by part. */
#include "store.h"
#include <stdio.h>

#define RUNTIME_MAJOR 1
#define RUNTIME_MINOR 0
#define RUNTIME_BUILD 6700

/* 0: the full version "major.minor.build", 1: major, 2: minor, 3: build; "" for other types. */
EXPORT const char *InTouchVersion(int type)
{
    static char version[64];
    int parts[] = { RUNTIME_MAJOR, RUNTIME_MINOR, RUNTIME_BUILD };
    if (type == 0)
        snprintf(version, sizeof version, "%d.%d.%d", parts[0], parts[1], parts[2]);
    else if (type >= 1 && type <= 3)
        snprintf(version, sizeof version, "%d", parts[type - 1]);
    else
        version[0] = 0;
    return version;
}
