/* Stand-in for the powrprof.dll power-scheme functions the service calls, built into
 * libpowrprof.so for Mono. One active scheme (Balanced) holds the values written to it, per
 * setting and per AC/DC, for the life of the process; a setting never written has Windows' default
 * sleep timeout (30 minutes on AC, 15 on DC). */
#include <stdlib.h>
#include <string.h>

typedef struct { unsigned char bytes[16]; } guid_t;

#define MAX_VALUES 32
static struct { guid_t setting; int dc; unsigned int value; } values[MAX_VALUES];
static int value_count;
static const guid_t balanced = { { 0x22, 0x42, 0x1b, 0x38, 0x94, 0xf6, 0xf0, 0x41, 0x96, 0x85, 0xff, 0x5b, 0xb2, 0x60, 0xdf, 0x2e } }; /* 381b4222-f694-41f0-9685-ff5bb260df2e */

static int find(const guid_t *setting, int dc)
{
    for (int i = 0; i < value_count; i++)
        if (values[i].dc == dc && memcmp(&values[i].setting, setting, sizeof(guid_t)) == 0)
            return i;
    return -1;
}

unsigned int PowerGetActiveScheme(void *root, guid_t **scheme)
{
    *scheme = malloc(sizeof(guid_t));
    if (*scheme == NULL)
        return 8; /* ERROR_NOT_ENOUGH_MEMORY */
    **scheme = balanced;
    return 0;
}

unsigned int PowerSetActiveScheme(void *root, const guid_t *scheme)
{
    return memcmp(scheme, &balanced, sizeof(guid_t)) == 0 ? 0 : 2; /* ERROR_FILE_NOT_FOUND */
}

static unsigned int read_value(const guid_t *scheme, const guid_t *setting, int dc, unsigned int *value)
{
    if (memcmp(scheme, &balanced, sizeof(guid_t)) != 0)
        return 2;
    int i = find(setting, dc);
    *value = i >= 0 ? values[i].value : (dc ? 900 : 1800);
    return 0;
}

static unsigned int write_value(const guid_t *scheme, const guid_t *setting, int dc, unsigned int value)
{
    if (memcmp(scheme, &balanced, sizeof(guid_t)) != 0)
        return 2;
    int i = find(setting, dc);
    if (i < 0) {
        if (value_count == MAX_VALUES)
            return 8;
        i = value_count++;
        values[i].setting = *setting;
        values[i].dc = dc;
    }
    values[i].value = value;
    return 0;
}

unsigned int PowerReadACValueIndex(void *root, const guid_t *scheme, const guid_t *subgroup, const guid_t *setting, unsigned int *value)
{
    return read_value(scheme, setting, 0, value);
}

unsigned int PowerReadDCValueIndex(void *root, const guid_t *scheme, const guid_t *subgroup, const guid_t *setting, unsigned int *value)
{
    return read_value(scheme, setting, 1, value);
}

unsigned int PowerWriteACValueIndex(void *root, const guid_t *scheme, const guid_t *subgroup, const guid_t *setting, unsigned int value)
{
    return write_value(scheme, setting, 0, value);
}

unsigned int PowerWriteDCValueIndex(void *root, const guid_t *scheme, const guid_t *subgroup, const guid_t *setting, unsigned int value)
{
    return write_value(scheme, setting, 1, value);
}
