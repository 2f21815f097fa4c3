/* Stand-in for dnsapi.dll under Mono: the resolver cache is kept in a text file, one cached
 * name and its record type a line ("example.org 1"); the file is named by $DnsCache, else
 * dnscache.txt in the current folder. DnsGetCacheDataTable lists it as the native linked list,
 * DnsFlushResolverCache empties it. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct Entry { struct Entry *next; uint16_t *name; uint16_t type; uint16_t dataLength; uint32_t flags; } Entry;

static const char *cache_file(void)
{
    const char *f = getenv("DnsCache");
    return f && *f ? f : "dnscache.txt";
}

int DnsGetCacheDataTable(Entry **table)
{
    *table = NULL;
    FILE *f = fopen(cache_file(), "r");
    if (!f)
        return 1;
    Entry **tail = table;
    char name[1024];
    unsigned type;
    while (fscanf(f, "%1023s %u", name, &type) == 2)
    {
        Entry *e = calloc(1, sizeof *e);
        size_t n = strlen(name);
        e->name = calloc(n + 1, sizeof(uint16_t));
        for (size_t i = 0; i < n; i++)
            e->name[i] = (unsigned char)name[i];
        e->type = (uint16_t)type;
        *tail = e;
        tail = &e->next;
    }
    fclose(f);
    return 1;
}

uint32_t DnsFlushResolverCache(void)
{
    FILE *f = fopen(cache_file(), "w");
    if (f)
        fclose(f);
    return 1;
}
