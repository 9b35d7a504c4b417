/*
 * Replacement for kernel32's GetPrivateProfileString on systems other than Windows: Mono maps
 * kernel32.dll to its own runtime, which has no profile functions. The program's App.config maps
 * that one call (IniFile.Nacti, reading url.ini) here with a Mono <dllmap>.
 * As Windows documents it for this use: section and key match without regard to case, spaces
 * around names and values are trimmed, the default is copied when the file, section or key is
 * missing, at most size-1 characters are copied and their number is returned.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

static int copy(const char *src, char *ret, int size)
{
    int n = 0;
    if (size <= 0)
        return 0;
    while (src && src[n] && n < size - 1) {
        ret[n] = src[n];
        n++;
    }
    ret[n] = 0;
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    char line[4096], *s, *eq, *end;
    int in = 0;
    FILE *f = fopen(file, "r");
    if (f == NULL)
        return copy(def, ret, size);
    while (fgets(line, sizeof line, f)) {
        s = line;
        if (strncmp(s, "\xEF\xBB\xBF", 3) == 0) /* UTF-8 BOM */
            s += 3;
        s = trim(s);
        if (*s == '[') {
            if ((end = strchr(s, ']')) != NULL)
                *end = 0;
            in = strcasecmp(trim(s + 1), section) == 0;
        } else if (in && (eq = strchr(s, '=')) != NULL) {
            *eq = 0;
            if (strcasecmp(trim(s), key) == 0) {
                fclose(f);
                return copy(trim(eq + 1), ret, size);
            }
        }
    }
    fclose(f);
    return copy(def, ret, size);
}
