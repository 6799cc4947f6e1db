/* Stand-in for the three kernel32 functions that PrintMessengerPlus and UpdateConfigFromIni
 * call, which Linux lacks: INI profile reads and writes as Windows does them, and
 * GetShortPathName, which returns the long path (Linux has no 8.3 names). Mono loads it as
 * libkernel32.so from beside the exe; stubs/Stubs.targets builds it there. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* The file's lines, without their line ends; NULL lines when the file can't be read. */
typedef struct { char **lines; int count; } ini_t;

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static void ini_load(const char *path, ini_t *ini)
{
    char *name = unix_path(path), line[4096];
    FILE *f = fopen(name, "r");
    ini->lines = NULL;
    ini->count = 0;
    free(name);
    if (!f)
        return;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        ini->lines = realloc(ini->lines, (ini->count + 1) * sizeof(char *));
        ini->lines[ini->count++] = strdup(line);
    }
    fclose(f);
}

static void ini_free(ini_t *ini)
{
    int i;
    for (i = 0; i < ini->count; i++)
        free(ini->lines[i]);
    free(ini->lines);
}

/* Narrows [*s, *end) to leave out white space at both ends. */
static void trim(const char **s, const char **end)
{
    while (*s < *end && isspace((unsigned char)**s))
        (*s)++;
    while (*end > *s && isspace((unsigned char)(*end)[-1]))
        (*end)--;
}

/* Bounds of s without its leading and trailing white space. */
static const char *trimmed(const char *s, const char **end)
{
    *end = s + strlen(s);
    trim(&s, end);
    return s;
}

/* Whether [s, end), without white space at its ends, is name, matched without regard to case. */
static int same(const char *s, const char *end, const char *name)
{
    trim(&s, &end);
    return (size_t)(end - s) == strlen(name) && strncasecmp(s, name, end - s) == 0;
}

static int is_section(const char *line)
{
    const char *end, *s = trimmed(line, &end);
    return *s == '[';
}

static int is_section_named(const char *line, const char *section)
{
    const char *end, *s = trimmed(line, &end);
    return *s == '[' && end[-1] == ']' && end - s >= 2 && same(s + 1, end - 1, section);
}

/* The value of key when line is "key = value", else NULL. */
static const char *value_of(const char *line, const char *key)
{
    const char *eq = strchr(line, '=');
    return eq && same(line, eq, key) ? eq + 1 : NULL;
}

/* Index of the section's header line, or -1. */
static int find_section(const ini_t *ini, const char *section)
{
    int i;
    for (i = 0; i < ini->count; i++)
        if (is_section_named(ini->lines[i], section))
            return i;
    return -1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    ini_t ini;
    const char *value = NULL, *end;
    int i, n;
    ini_load(path, &ini);
    i = find_section(&ini, section);
    if (i >= 0)
        for (i++; i < ini.count && !is_section(ini.lines[i]) && !value; i++)
            value = value_of(ini.lines[i], key);
    value = trimmed(value ? value : (def ? def : ""), &end);
    /* Windows drops one pair of quotes around the value. */
    if (end - value >= 2 && (*value == '"' || *value == '\'') && end[-1] == *value) {
        value++;
        end--;
    }
    n = 0;
    if (size > 0) {
        n = end - value < size - 1 ? (int)(end - value) : size - 1;
        memcpy(ret, value, n);
        ret[n] = 0;
    }
    ini_free(&ini);
    return n;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value,
                              const char *path)
{
    ini_t ini;
    char *entry, *name;
    int at, i, last, found = 0;
    FILE *f;
    ini_load(path, &ini);
    entry = malloc(strlen(key) + strlen(value ? value : "") + 2);
    sprintf(entry, "%s=%s", key, value ? value : "");
    at = find_section(&ini, section);
    if (at < 0) {
        /* A new section goes at the end of the file. */
        ini.lines = realloc(ini.lines, (ini.count + 2) * sizeof(char *));
        name = malloc(strlen(section) + 3);
        sprintf(name, "[%s]", section);
        ini.lines[ini.count++] = name;
        ini.lines[ini.count++] = entry;
    } else {
        /* A new key goes after the last line of its section that isn't blank. */
        last = at;
        for (i = at + 1; i < ini.count && !is_section(ini.lines[i]); i++) {
            if (value_of(ini.lines[i], key)) {
                free(ini.lines[i]);
                ini.lines[i] = entry;
                found = 1;
                break;
            }
            if (strspn(ini.lines[i], " \t") != strlen(ini.lines[i]))
                last = i;
        }
        if (!found) {
            ini.lines = realloc(ini.lines, (ini.count + 1) * sizeof(char *));
            memmove(ini.lines + last + 2, ini.lines + last + 1, (ini.count - last - 1) * sizeof(char *));
            ini.lines[last + 1] = entry;
            ini.count++;
        }
    }
    name = unix_path(path);
    f = fopen(name, "w");
    free(name);
    if (f) {
        for (i = 0; i < ini.count; i++)
            fprintf(f, "%s\r\n", ini.lines[i]);
        fclose(f);
    }
    ini_free(&ini);
    return f != NULL;
}

int GetShortPathName(const char *path, char *shortPath, int size)
{
    int n = strlen(path);
    if (n + 1 > size)
        return n + 1;
    memcpy(shortPath, path, n + 1);
    return n;
}
