/* Stand-in for the runtime's password-entry dialog in wwkeypad.dll: changes the password of the
 * operator logged on when the old password typed ($Dialog.Password) is right; the new one is
 * $Dialog.NewPassword. The typed passwords are cleared. 1 when changed. */
#include "store.h"
#include <stdint.h>
#include <string.h>

EXPORT int64_t PasswordEntry(void)
{
    char old[128], changed[128];
    struct user u;
    int ok = operator_current(&u)
        && store_get("$Dialog.Password", old, sizeof old)
        && store_get("$Dialog.NewPassword", changed, sizeof changed)
        && strcmp(u.password, old) == 0 && *changed && !strchr(changed, ':')
        && users_set_password(u.name, u.domain, changed);
    store_set("$Dialog.Password", "");
    store_set("$Dialog.NewPassword", "");
    return ok;
}
