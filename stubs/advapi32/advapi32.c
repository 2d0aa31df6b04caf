/* Stand-in for the three Windows advapi32 functions that SIDProcessor calls, for Mono on Linux. */
#include <errno.h>
#include <stdlib.h>
#include <string.h>

/* Parses S-<revision>-<authority>-<sub>-... into a binary SID allocated with malloc. */
int ConvertStringSidToSid(const char *text, unsigned char **sid)
{
    char *end;
    unsigned long revision, sub[15];
    unsigned long long authority;
    int count = 0, i;

    if (strncmp(text, "S-", 2) != 0)
        return 0;
    revision = strtoul(text + 2, &end, 10);
    if (*end != '-')
        return 0;
    authority = strtoull(end + 1, &end, 10);
    while (*end == '-' && count < 15)
        sub[count++] = strtoul(end + 1, &end, 10);
    if (*end != '\0' || count == 0)
        return 0;

    *sid = malloc(8 + 4 * count);
    (*sid)[0] = (unsigned char)revision;
    (*sid)[1] = (unsigned char)count;
    for (i = 0; i < 6; i++)
        (*sid)[2 + i] = (unsigned char)(authority >> (8 * (5 - i)));
    for (i = 0; i < 4 * count; i++)
        (*sid)[8 + i] = (unsigned char)(sub[i / 4] >> (8 * (i % 4)));
    return 1;
}

int GetLengthSid(const unsigned char *sid)
{
    return 8 + 4 * sid[1];
}

/* Names the World SID S-1-1-0 only, as Windows does: "Everyone" with no domain. */
int LookupAccountSid(const char *systemName, const unsigned char *sid, char *name, unsigned *nameSize,
                     char *domain, unsigned *domainSize, int *use)
{
    static const unsigned char world[12] = { 1, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0 };
    const char *worldName = "Everyone";

    if (GetLengthSid(sid) != sizeof world || memcmp(sid, world, sizeof world) != 0)
    {
        errno = 1332; /* ERROR_NONE_MAPPED */
        return 0;
    }
    if (*nameSize <= strlen(worldName) || *domainSize < 1)
    {
        *nameSize = strlen(worldName) + 1;
        *domainSize = 1;
        errno = 122; /* ERROR_INSUFFICIENT_BUFFER */
        return 0;
    }
    strcpy(name, worldName);
    *domain = '\0';
    *nameSize = strlen(worldName);
    *domainSize = 0;
    *use = 5; /* SidTypeWellKnownGroup */
    return 1;
}
