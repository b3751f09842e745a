/* Stand-in for the runtime's security library intspt.dll over the user list named by
 * INTOUCH_USERS (user:password:domain:roles:groups:status per line). The operator who is logged
 * on is $Operator/$OperatorDomain in the tag store, with $AccessLevel granted by AddPermission.
 * The logon dialog takes what the operator typed from $Dialog.User, $Dialog.Password and
 * $Dialog.Domain. Only an active account with the right password is let in. */
#include "store.h"
#include <pwd.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

static int verify(const char *name, const char *password, const char *domain, struct user *u)
{
    return name && password && users_find(name, domain ? domain : "", u)
        && user_status(u) == 0 && strcmp(u->password, password) == 0;
}

EXPORT int AttemptInvisibleLogon(const char *name, const char *password, const char *domain)
{
    struct user u;
    if (!verify(name, password, domain, &u))
        return 0;
    operator_logon(&u);
    return 1;
}

/* 1 when the credentials are valid; nobody is logged on or off. */
EXPORT int InvisibleVerifyCredentials(const char *name, const char *password, const char *domain)
{
    struct user u;
    return verify(name, password, domain, &u);
}

/* Logs on the user this process runs as (its account name, else $USER), when the list holds an active account of that name. */
EXPORT int LogonCurrentUser(void)
{
    struct passwd *pw = getpwuid(geteuid());
    const char *name = pw ? pw->pw_name : getenv("USER");
    struct user u;
    if (!name || !users_find(name, NULL, &u) || user_status(&u) != 0)
        return 0;
    operator_logon(&u);
    return 1;
}

EXPORT int Logoff(void)
{
    return store_set("$Operator", "None") && store_set("$OperatorDomain", "")
        && store_set_int("$AccessLevel", 0);
}

EXPORT int IsAssignedRole(const char *role)
{
    struct user u;
    return operator_current(&u) && list_has(u.roles, role);
}

EXPORT int QueryGroupMembership(const char *domain, const char *group)
{
    struct user u;
    return operator_current(&u) && strcasecmp(u.domain, domain ? domain : "") == 0
        && list_has(u.groups, group);
}

/* Grants the access level (0..9999) to the group as $Permission.<domain>\<group>; the operator's
 * $AccessLevel follows. 1 when granted. */
EXPORT int AddPermission(const char *domain, const char *group, int level)
{
    char name[512];
    struct user u;
    if (!group || !*group || level < 0 || level > 9999)
        return 0;
    snprintf(name, sizeof name, "$Permission.%s\\%s", domain ? domain : "", group);
    if (!store_set_int(name, level))
        return 0;
    if (operator_current(&u))
        store_set_int("$AccessLevel", access_level_of(&u));
    return 1;
}

/* The logon dialog: logs on with what was typed into it; the typed password is cleared. */
EXPORT int PostLogonDialog(void)
{
    char name[128], password[128], domain[128];
    int ok;
    if (!store_get("$Dialog.User", name, sizeof name) || !store_get("$Dialog.Password", password, sizeof password))
        return 0;
    if (!store_get("$Dialog.Domain", domain, sizeof domain))
        domain[0] = 0;
    ok = AttemptInvisibleLogon(name, password, domain);
    store_set("$Dialog.Password", "");
    return ok;
}
