/* Stand-in for the HMI runtime's shared state: tag store, profile and user list (see store.h). */
#include "store.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *read_all(const char *path)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    char *buf;
    long n;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(n + 1);
    n = (long)fread(buf, 1, n, f);
    buf[n] = 0;
    fclose(f);
    return buf;
}

static int write_all(const char *path, const char *text)
{
    char tmp[4096];
    FILE *f;
    snprintf(tmp, sizeof tmp, "%s.tmp", path);
    f = fopen(tmp, "wb");
    if (!f)
        return 0;
    fputs(text, f);
    if (fclose(f) != 0)
        return 0;
    return rename(tmp, path) == 0;
}

/* Splits the next line off *p (NUL-terminates it, strips CR); NULL at the end. */
static char *next_line(char **p)
{
    char *line = *p, *end;
    size_t n;
    if (!line || !*line)
        return NULL;
    end = strchr(line, '\n');
    if (end)
    {
        *end = 0;
        *p = end + 1;
    }
    else
        *p = line + strlen(line);
    n = strlen(line);
    if (n && line[n - 1] == '\r')
        line[n - 1] = 0;
    return line;
}

static void unescape(const char *in, char *out, size_t size)
{
    size_t n = 0;
    for (; *in && n + 1 < size; in++)
    {
        char c = *in;
        if (c == '\\' && in[1])
        {
            c = *++in;
            c = c == 'n' ? '\n' : c == 'r' ? '\r' : c;
        }
        out[n++] = c;
    }
    out[n] = 0;
}

static void append_escaped(char *out, const char *in)
{
    out += strlen(out);
    for (; *in; in++)
    {
        if (*in == '\n' || *in == '\r' || *in == '\\')
        {
            *out++ = '\\';
            *out++ = *in == '\n' ? 'n' : *in == '\r' ? 'r' : '\\';
        }
        else
            *out++ = *in;
    }
    *out = 0;
}

int store_line(int line, char *name, size_t nsize, char *value, size_t vsize)
{
    char *text = read_all(getenv("INTOUCH_TAGS")), *p = text, *l;
    int i = 0, found = 0;
    while ((l = next_line(&p)) != NULL)
    {
        char *eq = strchr(l, '=');
        if (++i != line || !eq)
            continue;
        *eq = 0;
        snprintf(name, nsize, "%s", l);
        unescape(eq + 1, value, vsize);
        found = 1;
        break;
    }
    free(text);
    return found;
}

int store_find_line(const char *name)
{
    char *text = read_all(getenv("INTOUCH_TAGS")), *p = text, *l;
    int i = 0, found = 0;
    size_t n = strlen(name);
    while ((l = next_line(&p)) != NULL)
    {
        i++;
        if (strncasecmp(l, name, n) == 0 && l[n] == '=')
        {
            found = i;
            break;
        }
    }
    free(text);
    return found;
}

int store_get(const char *name, char *value, size_t size)
{
    char found[256];
    int line = name && *name ? store_find_line(name) : 0;
    return line && store_line(line, found, sizeof found, value, size);
}

int store_set(const char *name, const char *value)
{
    const char *path = getenv("INTOUCH_TAGS");
    char *text, *p, *l, *out;
    size_t n;
    int done = 0, ok;
    if (!path || !name || !*name)
        return 0;
    text = read_all(path);
    p = text;
    n = strlen(name);
    out = calloc(1, (text ? strlen(text) : 0) + strlen(name) + 2 * strlen(value) + 8);
    while ((l = next_line(&p)) != NULL)
    {
        if (!done && strncasecmp(l, name, n) == 0 && l[n] == '=')
        {
            l[n + 1] = 0;
            strcat(out, l);
            append_escaped(out, value);
            done = 1;
        }
        else
            strcat(out, l);
        strcat(out, "\n");
    }
    if (!done)
    {
        strcat(out, name);
        strcat(out, "=");
        append_escaped(out, value);
        strcat(out, "\n");
    }
    ok = write_all(path, out);
    free(out);
    free(text);
    return ok;
}

int store_set_int(const char *name, long value)
{
    char text[32];
    snprintf(text, sizeof text, "%ld", value);
    return store_set(name, text);
}

static char *trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t')
        s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t'))
        *--e = 0;
    return s;
}

int ini_get(const char *file, const char *section, const char *key, const char *def,
            char *out, int size)
{
    char *text = read_all(file), *p = text, *l;
    const char *value = def ? def : "";
    int in_section = 0;
    if (size <= 0)
        return 0;
    while ((l = next_line(&p)) != NULL)
    {
        char *eq;
        l = trim(l);
        if (*l == '[')
        {
            char *end = strchr(l, ']');
            if (end)
                *end = 0;
            in_section = strcasecmp(trim(l + 1), section ? section : "") == 0;
        }
        else if (in_section && *l != ';' && (eq = strchr(l, '=')) != NULL)
        {
            *eq = 0;
            if (key && strcasecmp(trim(l), key) == 0)
            {
                value = trim(eq + 1);
                break;
            }
        }
    }
    snprintf(out, size, "%s", value);
    free(text);
    return (int)strlen(out);
}

/* Splits a user-list line at ':' into the fields of u; 0 for comments and short lines. */
static int parse_user(char *line, struct user *u)
{
    char *f[6];
    int i;
    if (*line == '#' || !*line)
        return 0;
    for (i = 0; i < 6; i++)
    {
        f[i] = line ? strsep(&line, ":") : NULL;
        if (!f[i])
            return 0;
    }
    snprintf(u->name, sizeof u->name, "%s", f[0]);
    snprintf(u->password, sizeof u->password, "%s", f[1]);
    snprintf(u->domain, sizeof u->domain, "%s", f[2]);
    snprintf(u->roles, sizeof u->roles, "%s", f[3]);
    snprintf(u->groups, sizeof u->groups, "%s", f[4]);
    snprintf(u->status, sizeof u->status, "%s", f[5]);
    return 1;
}

static int user_matches(const struct user *u, const char *name, const char *domain)
{
    return strcasecmp(u->name, name ? name : "") == 0
        && (domain == NULL || strcasecmp(u->domain, domain) == 0);
}

int users_find(const char *name, const char *domain, struct user *u)
{
    char *text = read_all(getenv("INTOUCH_USERS")), *p = text, *l;
    int found = 0;
    while (!found && (l = next_line(&p)) != NULL)
        found = parse_user(l, u) && user_matches(u, name, domain);
    free(text);
    return found;
}

int users_set_password(const char *name, const char *domain, const char *password)
{
    const char *path = getenv("INTOUCH_USERS");
    char *text = read_all(path), *p = text, *l, *out;
    struct user u;
    int done = 0;
    if (!text)
        return 0;
    out = calloc(1, strlen(text) + strlen(password) + 8);
    while ((l = next_line(&p)) != NULL)
    {
        char copy[2048];
        snprintf(copy, sizeof copy, "%s", l);
        if (!done && parse_user(copy, &u) && user_matches(&u, name, domain))
        {
            sprintf(out + strlen(out), "%s:%s:%s:%s:%s:%s", u.name, password, u.domain,
                    u.roles, u.groups, u.status);
            done = 1;
        }
        else
            strcat(out, l);
        strcat(out, "\n");
    }
    done = done && write_all(path, out);
    free(out);
    free(text);
    return done;
}

int list_has(const char *list, const char *item)
{
    char copy[512], *p = copy, *entry;
    snprintf(copy, sizeof copy, "%s", list);
    while ((entry = strsep(&p, ",")) != NULL)
        if (item && strcasecmp(trim(entry), item) == 0)
            return 1;
    return 0;
}

int user_status(const struct user *u)
{
    static const char *names[] = { "active", "disabled", "locked", "expired" };
    int i;
    for (i = 0; i < 4; i++)
        if (strcasecmp(u->status, names[i]) == 0)
            return i;
    return 1;
}

/* Highest level granted by AddPermission ($Permission.<domain>\<group>) to a group of the user. */
int access_level_of(const struct user *u)
{
    char groups[512], *p = groups, *g, name[512], value[32];
    int level = 0;
    snprintf(groups, sizeof groups, "%s", u->groups);
    while ((g = strsep(&p, ",")) != NULL)
    {
        snprintf(name, sizeof name, "$Permission.%s\\%s", u->domain, trim(g));
        if (*trim(g) && store_get(name, value, sizeof value) && atoi(value) > level)
            level = atoi(value);
    }
    return level;
}

void operator_logon(const struct user *u)
{
    store_set("$Operator", u->name);
    store_set("$OperatorDomain", u->domain);
    store_set_int("$AccessLevel", access_level_of(u));
}

int operator_current(struct user *u)
{
    char name[128], domain[128];
    return store_get("$Operator", name, sizeof name)
        && store_get("$OperatorDomain", domain, sizeof domain)
        && users_find(name, domain, u);
}
