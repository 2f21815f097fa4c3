/* Stand-in for Srclient.dll under Mono: the restore points are kept in a text file, one point
 * a line as "sequence|creation time (WMI datetime)|description"; the file is named by
 * $RestorePoints, else restorepoints.txt in the current folder. SRRemoveRestorePoint removes
 * the line of the given sequence number. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int SRRemoveRestorePoint(uint32_t index)
{
    const char *file = getenv("RestorePoints");
    if (!file || !*file)
        file = "restorepoints.txt";
    FILE *f = fopen(file, "r");
    if (!f)
        return 2; /* ERROR_FILE_NOT_FOUND */
    char *kept = NULL;
    size_t keptLength = 0, lineSize = 0;
    char *line = NULL;
    int found = 0;
    FILE *out = open_memstream(&kept, &keptLength);
    while (getline(&line, &lineSize, f) > 0)
    {
        if (strtoul(line, NULL, 10) == index && strchr(line, '|'))
            found = 1;
        else
            fputs(line, out);
    }
    fclose(f);
    fclose(out);
    free(line);
    if (found && (f = fopen(file, "w")))
    {
        fwrite(kept, 1, keptLength, f);
        fclose(f);
    }
    free(kept);
    return found ? 0 : 13; /* ERROR_INVALID_DATA */
}
