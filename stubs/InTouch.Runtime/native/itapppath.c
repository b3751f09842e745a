/* Stand-in for the runtime's ItAppPath.dll: profile strings from the ini file named by
 * INTOUCH_INI. */
#include "store.h"
#include <stdlib.h>

EXPORT int wwGetProfileString(const char *app, const char *key, const char *def, char *out,
                              int size)
{
    return ini_get(getenv("INTOUCH_INI"), app, key, def, out, size);
}
