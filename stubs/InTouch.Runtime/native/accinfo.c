/* Stand-in for the runtime's account library AccInfo.dll over the user list (store.h). */
#include "store.h"

/* 0 active, 1 disabled, 2 locked, 3 password expired; -1 for an unknown account. */
EXPORT int GetAccountStatus(const char *domain, const char *name)
{
    struct user u;
    return users_find(name, domain ? domain : "", &u) ? user_status(&u) : -1;
}
