/* Stand-in for the HMI runtime's script library wwscript.dll: file functions, information
 * functions and the runtime controls (keys, language, printing, starting programs).
 * Tags live in the tag store (store.h); controls are recorded there under $ names. */
#define _GNU_SOURCE
#include "store.h"
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <glob.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <sys/wait.h>
#include <unistd.h>

static int copy_file(const char *src, const char *dst)
{
    char buf[65536];
    ssize_t n = 0;
    int in = open(src, O_RDONLY), out = -1, ok;
    if (in >= 0)
        out = open(dst, O_WRONLY | O_CREAT | O_TRUNC, 0644);
    ok = in >= 0 && out >= 0;
    while (ok && (n = read(in, buf, sizeof buf)) > 0)
        ok = write(out, buf, n) == n;
    ok = ok && n == 0;
    if (in >= 0)
        close(in);
    if (out >= 0 && close(out) != 0)
        ok = 0;
    return ok;
}

/* Sets the done tag to 1 when the copy or move finished, -1 when it failed. */
static int finish(const char *done_tag, int ok)
{
    if (done_tag && *done_tag)
        store_set(done_tag, ok ? "1" : "-1");
    return ok;
}

EXPORT int FileCopy(const char *src, const char *dst, const char *done_tag)
{
    return finish(done_tag, src && dst && copy_file(src, dst));
}

EXPORT int FileMove(const char *src, const char *dst, const char *done_tag)
{
    int ok = src && dst && rename(src, dst) == 0;
    if (!ok && src && dst && errno == EXDEV)
        ok = copy_file(src, dst) && unlink(src) == 0;
    return finish(done_tag, ok);
}

EXPORT int64_t FileDelete(const char *filename)
{
    return filename && unlink(filename) == 0;
}

/* Opens the file for writing at offset; offset -1 (or past the end) appends. */
static FILE *open_at(const char *filename, int offset)
{
    FILE *f = fopen(filename, "r+b");
    long end;
    if (!f)
        f = fopen(filename, "w+b");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    end = ftell(f);
    fseek(f, offset < 0 || offset > end ? end : offset, SEEK_SET);
    return f;
}

/* Reads count bytes at offset, or up to the next linefeed when count is 0; sets the tag and
 * returns the offset after what was read, -1 when the file cannot be read. */
EXPORT int64_t InTouchFileReadMessage(const char *filename, int32_t offset, uint32_t count,
                                      const char *tag)
{
    FILE *f = filename ? fopen(filename, "rb") : NULL;
    char *text;
    size_t n = 0;
    int c;
    if (!f)
        return -1;
    fseek(f, offset, SEEK_SET);
    text = malloc((count ? count : 4096) + 1);
    while ((count ? n < count : n < 4096) && (c = fgetc(f)) != EOF)
    {
        offset++;
        if (!count && c == '\n')
            break;
        text[n++] = (char)c;
    }
    if (!count && n && text[n - 1] == '\r')
        n--;
    text[n] = 0;
    fclose(f);
    store_set(tag, text);
    free(text);
    return offset;
}

/* Writes the tag's value at offset (-1 appends), with a linefeed when the flag is set; returns
 * the offset after it, -1 when the tag is unknown or the file cannot be written. */
EXPORT int64_t FileWriteMessage(const char *filename, int32_t offset, const char *tag,
                                int32_t linefeed)
{
    char value[8192];
    FILE *f;
    long end;
    if (!filename || !store_get(tag, value, sizeof value) || !(f = open_at(filename, offset)))
        return -1;
    fputs(value, f);
    if (linefeed)
        fputc('\n', f);
    end = ftell(f);
    return fclose(f) == 0 ? end : -1;
}

/* The i-th tag of a run: a trailing number counts up (Field1, Field2...), else Name, Name2... */
static void nth_tag(const char *start, int i, char *out, size_t size)
{
    size_t len = strlen(start), digits = len;
    while (digits > 0 && isdigit((unsigned char)start[digits - 1]))
        digits--;
    if (i == 0)
        snprintf(out, size, "%s", start);
    else if (digits < len)
        snprintf(out, size, "%.*s%ld", (int)digits, start, atol(start + digits) + i);
    else
        snprintf(out, size, "%s%d", start, i + 1);
}

/* Reads the comma-separated line at offset into the run of tags; returns the next offset. */
EXPORT int FileReadFields(const char *filename, int32_t offset, const char *start_tag,
                          int32_t fields)
{
    FILE *f = filename ? fopen(filename, "rb") : NULL;
    char line[8192], field[8192], tag[256], *p;
    int i, quoted;
    if (!f || !start_tag)
    {
        if (f)
            fclose(f);
        return -1;
    }
    fseek(f, offset, SEEK_SET);
    if (!fgets(line, sizeof line, f))
        line[0] = 0;
    fclose(f);
    offset += (int32_t)strlen(line);
    line[strcspn(line, "\r\n")] = 0;
    p = line;
    for (i = 0; i < fields && p; i++)
    {
        size_t n = 0;
        for (quoted = 0; *p && (quoted || *p != ','); p++)
        {
            if (*p == '"')
                quoted = !quoted;
            else
                field[n++] = *p;
        }
        field[n] = 0;
        nth_tag(start_tag, i, tag, sizeof tag);
        store_set(tag, field);
        p = *p ? p + 1 : NULL;
    }
    return offset;
}

/* Writes the run of tags as one comma-separated line at offset; returns the next offset. */
EXPORT int FileWriteFields(const char *filename, int32_t offset, const char *start_tag,
                           int32_t fields)
{
    char value[8192], tag[256];
    FILE *f;
    long end;
    int i;
    if (!filename || !start_tag || !(f = open_at(filename, offset)))
        return -1;
    for (i = 0; i < fields; i++)
    {
        nth_tag(start_tag, i, tag, sizeof tag);
        if (!store_get(tag, value, sizeof value))
            value[0] = 0;
        fprintf(f, strchr(value, ',') ? "%s\"%s\"" : "%s%s", i ? "," : "", value);
    }
    fputc('\n', f);
    end = ftell(f);
    return fclose(f) == 0 ? (int)end : -1;
}

/* The application directory: [InTouch] ApplicationDirectory of the profile, else the working
 * directory of the runtime. */
EXPORT const char *InfoInTouchAppDirectory(void)
{
    static char dir[4096];
    if (ini_get(getenv("INTOUCH_INI"), "InTouch", "ApplicationDirectory", "", dir, sizeof dir) == 0
        && !getcwd(dir, sizeof dir))
        dir[0] = 0;
    return dir;
}

static int name_matches(const char *path, const char *task)
{
    const char *base = strrchr(path, '/');
    size_t n;
    base = base ? base + 1 : path;
    n = strlen(base);
    if (n > 4 && strcasecmp(base + n - 4, ".exe") == 0)
        n -= 4;
    return *task && strncasecmp(base, task, n) == 0
        && (task[n] == 0 || strcasecmp(task + n, ".exe") == 0);
}

/* The title of a running program found by its program name (with or without .exe): the command
 * line of the first process that runs it, "" when none does. */
EXPORT const char *InfoApplicationTitle(const char *task)
{
    static char title[4096];
    DIR *proc = opendir("/proc");
    struct dirent *e;
    title[0] = 0;
    while (task && proc && !title[0] && (e = readdir(proc)) != NULL)
    {
        char path[300], cmd[4096];
        size_t n, i;
        int match = 0;
        FILE *f;
        if (!isdigit((unsigned char)e->d_name[0]))
            continue;
        snprintf(path, sizeof path, "/proc/%s/cmdline", e->d_name);
        if (!(f = fopen(path, "rb")))
            continue;
        n = fread(cmd, 1, sizeof cmd - 1, f);
        fclose(f);
        cmd[n] = 0;
        for (i = 0; i < n; i += strlen(cmd + i) + 1)
            match |= name_matches(cmd + i, task);
        for (i = 0; match && n && i < n - 1; i++)
            if (!cmd[i])
                cmd[i] = ' ';
        if (match)
            snprintf(title, sizeof title, "%s", cmd);
    }
    if (proc)
        closedir(proc);
    return title;
}

/* The node name goes into the tag, cut to max_length characters when that is positive. */
EXPORT void InTouchGetNodeName(const char *node_name, int32_t max_length, const char *tag)
{
    char name[256];
    (void)node_name;
    if (gethostname(name, sizeof name) != 0)
        name[0] = 0;
    name[sizeof name - 1] = 0;
    if (max_length > 0 && (size_t)max_length < strlen(name))
        name[max_length] = 0;
    store_set(tag, name);
}

/* Type 1: total bytes, 2: free bytes of the drive; -1 on error. A drive letter ("C", "C:\")
 * names the root file system, anything else is a path. */
EXPORT double InfoDisk(const char *drive, int32_t type, int32_t trigger)
{
    struct statvfs s;
    const char *path = drive;
    (void)trigger;
    if (drive && isalpha((unsigned char)drive[0])
        && (!drive[1] || (drive[1] == ':' && (!drive[2] || ((drive[2] == '\\' || drive[2] == '/') && !drive[3])))))
        path = "/";
    if (!path || statvfs(path, &s) != 0)
        return -1;
    if (type == 1)
        return (double)s.f_blocks * s.f_frsize;
    if (type == 2)
        return (double)s.f_bavail * s.f_frsize;
    return -1;
}

/* Type 1: 1 for a file, 2 for a directory, 0 when missing; 2: size in bytes; 3: modification
 * time in seconds since 1970; 4: number of files matching the wildcard. */
EXPORT uint32_t InfoFile(const char *filename, int32_t type, int32_t trigger)
{
    struct stat st;
    glob_t g;
    uint32_t count;
    (void)trigger;
    if (!filename)
        return 0;
    if (type == 4)
    {
        if (glob(filename, 0, NULL, &g) != 0)
            return 0;
        count = (uint32_t)g.gl_pathc;
        globfree(&g);
        return count;
    }
    if (stat(filename, &st) != 0)
        return 0;
    if (type == 1)
        return S_ISDIR(st.st_mode) ? 2 : 1;
    if (type == 2)
        return (uint32_t)st.st_size;
    if (type == 3)
        return (uint32_t)st.st_mtime;
    return 0;
}

EXPORT void EnableDisableKeys(int alt, int esc, int win)
{
    store_set_int("$AltKey", alt);
    store_set_int("$EscKey", esc);
    store_set_int("$WinKey", win);
}

EXPORT void SwitchDisplayLanguage(int locale_id)
{
    store_set_int("$Language", locale_id);
}

/* Sends the screen to the print stand-in: records the options; 1 when recorded. */
EXPORT int PrintScreen(int screen_options, int print_options)
{
    char job[64];
    snprintf(job, sizeof job, "%d,%d", screen_options, print_options);
    return store_set("$PrintScreen", job) ? 1 : 0;
}

/* Starts the named program (words split at blanks, "quoted" words kept whole) without waiting;
 * 1 when it started, 0 when it could not be run. */
EXPORT int StartApplication(const char *app)
{
    char line[4096], *argv[64], *p = line;
    int argc = 0, fds[2], err = 0, status;
    pid_t pid;
    snprintf(line, sizeof line, "%s", app ? app : "");
    while (*p && argc < 63)
    {
        while (*p == ' ')
            p++;
        if (!*p)
            break;
        if (*p == '"')
        {
            argv[argc++] = ++p;
            p += strcspn(p, "\"");
        }
        else
        {
            argv[argc++] = p;
            p += strcspn(p, " ");
        }
        if (*p)
            *p++ = 0;
    }
    argv[argc] = NULL;
    if (argc == 0 || pipe2(fds, O_CLOEXEC) != 0)
        return 0;
    pid = fork();
    if (pid == 0)
    {
        /* The grandchild runs the program, so nothing is left for the caller to wait for. */
        if (fork() == 0)
        {
            execvp(argv[0], argv);
            err = errno;
            if (write(fds[1], &err, sizeof err) < 0)
                _exit(127);
            _exit(127);
        }
        _exit(0);
    }
    close(fds[1]);
    if (pid > 0)
        waitpid(pid, &status, 0);
    if (pid < 0 || read(fds[0], &err, sizeof err) > 0)
        err = 1;
    close(fds[0]);
    return err == 0;
}
