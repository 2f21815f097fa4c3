/* Stand-in for shell32.dll under Mono.
 * - SHQueryRecycleBin / SHEmptyRecycleBin work on the freedesktop Trash
 *   ($XDG_DATA_HOME/Trash, else $HOME/.local/share/Trash): the items of files/ are counted and
 *   sized, and emptying removes files/ and info/ content.
 * - ClearDestinationsForAllApps (exported by ordinal name "#896") removes the jump-list files of
 *   %AppData%\Microsoft\Windows\Recent\{AutomaticDestinations,CustomDestinations}.
 * - SHGetFileInfo gives no icon, and the last path element as display name.
 * - ExtractIconEx finds no icons (there are no Windows icon resources here). */
#define _XOPEN_SOURCE 700
#include <ftw.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <sys/stat.h>
#include <unistd.h>

typedef struct { intptr_t cbSize; int64_t size; int64_t items; } __attribute__((packed, aligned(4))) SHQUERYRBINFO;

static void trash_dir(char *out, size_t n, const char *sub)
{
    const char *data = getenv("XDG_DATA_HOME");
    if (data && *data)
        snprintf(out, n, "%s/Trash/%s", data, sub);
    else
        snprintf(out, n, "%s/.local/share/Trash/%s", getenv("HOME") ? getenv("HOME") : "", sub);
}

static int64_t total;

static int add_size(const char *path, const struct stat *st, int flag, struct FTW *ftw)
{
    if (flag == FTW_F)
        total += st->st_size;
    return 0;
}

static int remove_entry(const char *path, const struct stat *st, int flag, struct FTW *ftw)
{
    if (ftw->level > 0)
        remove(path);
    return 0;
}

int SHQueryRecycleBin(const char *root, SHQUERYRBINFO *info)
{
    char dir[4096];
    trash_dir(dir, sizeof dir, "files");
    info->size = 0;
    info->items = 0;
    DIR *d = opendir(dir);
    if (!d)
        return 0;
    struct dirent *e;
    while ((e = readdir(d)))
        if (strcmp(e->d_name, ".") && strcmp(e->d_name, ".."))
            info->items++;
    closedir(d);
    total = 0;
    nftw(dir, add_size, 16, FTW_PHYS);
    info->size = total;
    return 0;
}

static void clear(const char *dir)
{
    nftw(dir, remove_entry, 16, FTW_PHYS | FTW_DEPTH);
}

int SHEmptyRecycleBin(void *hwnd, const char *root, uint32_t flags)
{
    char dir[4096];
    trash_dir(dir, sizeof dir, "files");
    clear(dir);
    trash_dir(dir, sizeof dir, "info");
    clear(dir);
    return 0;
}

int ClearDestinationsForAllApps(int flags)
{
    const char *subs[] = { "AutomaticDestinations", "CustomDestinations" };
    const char *appdata = getenv("AppData");
    if (!appdata)
        return 0x80004005; /* E_FAIL */
    for (int i = 0; i < 2; i++)
    {
        char dir[4096];
        snprintf(dir, sizeof dir, "%s/Microsoft/Windows/Recent/%s", appdata, subs[i]);
        clear(dir);
    }
    return 0;
}

typedef struct { void *hIcon; int32_t iIcon; uint32_t attributes; char displayName[260]; char typeName[80]; } SHFILEINFO;

intptr_t SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFO *info, uint32_t size, uint32_t flags)
{
    memset(info, 0, sizeof *info);
    size_t n = strlen(path);
    while (n > 1 && (path[n - 1] == '/' || path[n - 1] == '\\'))
        n--;
    size_t start = n;
    while (start > 0 && path[start - 1] != '/' && path[start - 1] != '\\')
        start--;
    if (start == n)
        start = 0;
    snprintf(info->displayName, sizeof info->displayName, "%.*s", (int)(n - start), path + start);
    return 1;
}

uint32_t ExtractIconEx(const char *file, int index, void **large, void **small, uint32_t count)
{
    return 0;
}
