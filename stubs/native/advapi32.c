/* Stand-in for advapi32.dll's registry calls under Mono, over Mono's own registry store: HKLM,
 * HKCR, HKU and HKCC under $MONO_REGISTRY_PATH (else /etc/mono/registry), HKCU under
 * $HOME/.mono/registry, one folder a key, names in lower case. A key's last write time is that
 * of its values.xml, else of its folder. Handles are this library's own; any other handle gets
 * ERROR_INVALID_HANDLE. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define MAX_HANDLES 4096

static char *handles[MAX_HANDLES];

static const char *root_path(uintptr_t hkey, char *out, size_t n)
{
    const char *machine = getenv("MONO_REGISTRY_PATH");
    if (!machine || !*machine)
        machine = "/etc/mono/registry";
    switch ((uint32_t)hkey)
    {
        case 0x80000000u: snprintf(out, n, "%s/ClassesRoot", machine); return out;
        case 0x80000001u: snprintf(out, n, "%s/.mono/registry/CurrentUser", getenv("HOME") ? getenv("HOME") : ""); return out;
        case 0x80000002u: snprintf(out, n, "%s/LocalMachine", machine); return out;
        case 0x80000003u: snprintf(out, n, "%s/Users", machine); return out;
        case 0x80000005u: snprintf(out, n, "%s/CurrentConfig", machine); return out;
    }
    if (hkey >= 1 && hkey <= MAX_HANDLES && handles[hkey - 1])
    {
        snprintf(out, n, "%s", handles[hkey - 1]);
        return out;
    }
    return NULL;
}

int RegOpenKeyEx(uintptr_t hkey, const uint16_t *subkey, uint32_t options, uint32_t sam, uintptr_t *result)
{
    char path[4096];
    if (!root_path(hkey, path, sizeof path))
        return ERROR_INVALID_HANDLE;
    size_t n = strlen(path);
    if (subkey && *subkey && n + 1 < sizeof path)
        path[n++] = '/';
    for (; subkey && *subkey && n + 1 < sizeof path; subkey++)
        path[n++] = *subkey == '\\' ? '/' : (char)tolower(*subkey < 128 ? *subkey : '_');
    path[n] = 0;
    struct stat st;
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode))
        return ERROR_FILE_NOT_FOUND;
    for (int i = 0; i < MAX_HANDLES; i++)
        if (!handles[i])
        {
            handles[i] = strdup(path);
            *result = (uintptr_t)i + 1;
            return 0;
        }
    return 8; /* ERROR_NOT_ENOUGH_MEMORY */
}

int RegCloseKey(uintptr_t hkey)
{
    if (hkey < 1 || hkey > MAX_HANDLES || !handles[hkey - 1])
        return ERROR_INVALID_HANDLE;
    free(handles[hkey - 1]);
    handles[hkey - 1] = NULL;
    return 0;
}

int RegQueryInfoKey(uintptr_t hkey, void *cls, void *clsLength, void *reserved, void *subKeys, void *maxSubKeyLength,
                    void *maxClassLength, void *values, void *maxValueNameLength, void *maxValueLength,
                    void *securityDescriptor, uint32_t *lastWriteTime)
{
    char path[4096], values_xml[4200];
    if (!root_path(hkey, path, sizeof path))
        return ERROR_INVALID_HANDLE;
    struct stat st;
    snprintf(values_xml, sizeof values_xml, "%s/values.xml", path);
    if (stat(values_xml, &st) != 0 && stat(path, &st) != 0)
        return ERROR_FILE_NOT_FOUND;
    uint64_t ft = ((uint64_t)st.st_mtime + 11644473600ULL) * 10000000ULL;
    lastWriteTime[0] = (uint32_t)ft;
    lastWriteTime[1] = (uint32_t)(ft >> 32);
    return 0;
}
