/* Stand-in for the HMI runtime's shared state, used by every native stand-in library here:
 * the tag store (a name=value text file named by INTOUCH_TAGS), the runtime's profile
 * (an ini file named by INTOUCH_INI) and the sign-in user list (a file named by INTOUCH_USERS). */
#ifndef INTOUCH_STORE_H
#define INTOUCH_STORE_H

#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))

/* Tag store. Names compare case-insensitively. Returns 1 when found / written, else 0. */
int store_get(const char *name, char *value, size_t size);
int store_set(const char *name, const char *value);
int store_set_int(const char *name, long value);
/* Line number (from 1) of the tag, 0 when absent; store_line reads name and value of a line. */
int store_find_line(const char *name);
int store_line(int line, char *name, size_t nsize, char *value, size_t vsize);

/* Reads [section] key from an ini file, like GetPrivateProfileString: copies at most size-1
 * characters (the default when missing) and returns the number copied. */
int ini_get(const char *file, const char *section, const char *key, const char *def,
            char *out, int size);

/* One entry of the user list: user:password:domain:roles:groups:status per line. */
struct user
{
    char name[128], password[128], domain[128], roles[512], groups[512], status[32];
};
int users_find(const char *name, const char *domain, struct user *u);
int users_set_password(const char *name, const char *domain, const char *password);
int list_has(const char *list, const char *item);
/* 0 active, 1 disabled, 2 locked, 3 expired. */
int user_status(const struct user *u);

/* Logs the user on in the tag store ($Operator, $OperatorDomain, $AccessLevel). */
void operator_logon(const struct user *u);
int operator_current(struct user *u);
int access_level_of(const struct user *u);

#endif
