/* Stand-in for the viewer executable view.exe: ShowHome shows the home windows named in the
 * profile ([InTouch] HomeWindows, "Home" when unset) and records them as $CurrentWindow. */
#include "store.h"
#include <stdlib.h>

EXPORT const char *ShowHome(void)
{
    static char home[1024];
    ini_get(getenv("INTOUCH_INI"), "InTouch", "HomeWindows", "Home", home, sizeof home);
    store_set("$CurrentWindow", home);
    return home;
}
