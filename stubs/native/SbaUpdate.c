/* Stand-in for the update library (SbaUpdate.dll) behind UpdateUtils and TangoCreekUtil, built
 * into libSbaUpdate.so for Mono. The update service is a file: $SBA_UPDATE_FEED holds the newest
 * version ("major.minor.build.revision"). A session compares it with the installed version; the
 * configuration notice is appended to the feed's ".events" file. Without a feed the service cannot
 * be reached: error 1. Sessions are handles into a small table, so closing one twice is harmless. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int open; int status; } session_t;

static session_t sessions[16];
static unsigned int next_session;

static int compare_versions(const char *a, const char *b)
{
    while (*a || *b) {
        long x = strtol(a, (char **)&a, 10), y = strtol(b, (char **)&b, 10);
        if (x != y)
            return x < y ? -1 : 1;
        if (*a == '.') a++;
        if (*b == '.') b++;
        if (!*a && !*b) break;
    }
    return 0;
}

int SbaUpdateInit(const char *installed_version, session_t **session)
{
    const char *feed = getenv("SBA_UPDATE_FEED");
    char latest[64] = "";
    FILE *file = feed ? fopen(feed, "r") : NULL;
    *session = NULL;
    if (file == NULL)
        return 1;
    int read = fscanf(file, "%63s", latest);
    fclose(file);
    if (read != 1)
        return 2;
    *session = &sessions[next_session++ % 16];
    (*session)->open = 1;
    (*session)->status = compare_versions(installed_version, latest) < 0 ? 1 : 0; /* 1: available, 0: current */
    return 0;
}

int SbaUpdateGetStatus(session_t *session, int *status)
{
    if (session == NULL || !session->open)
        return 4;
    *status = session->status;
    return 0;
}

void SbaUpdateCleanup(session_t *session)
{
    if (session != NULL)
        session->open = 0;
}

int SbaUpdateNotifyConfigured(const char *installed_version)
{
    const char *feed = getenv("SBA_UPDATE_FEED");
    char path[4096];
    if (feed == NULL || snprintf(path, sizeof path, "%s.events", feed) >= (int)sizeof path)
        return 1;
    FILE *file = fopen(path, "a");
    if (file == NULL)
        return 1;
    fprintf(file, "configured %s\n", installed_version);
    fclose(file);
    return 0;
}
