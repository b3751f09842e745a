/* Stand-in for the Windows kernel's GetPrivateProfileString: reads the ini file it is given. */
#include "store.h"

EXPORT int GetPrivateProfileString(const char *app, const char *key, const char *def,
                                   char *out, int size, const char *file)
{
    return ini_get(file, app, key, def, out, size);
}
