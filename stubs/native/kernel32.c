/* Stand-in for the two kernel32.dll functions of the power management part (and LocalFree, which
 * frees what PowerGetActiveScheme gives), built into libkernel32.so for Mono.
 * SetThreadExecutionState keeps each thread's execution state and returns the previous one, as
 * Windows does (a thread starts with ES_CONTINUOUS). IsSystemResumeAutomatic answers whether the
 * last wake-up happened without a user: no wake-up happens here, so FALSE. */
#include <stdlib.h>

#define ES_CONTINUOUS 0x80000000u

static __thread unsigned int thread_state = ES_CONTINUOUS;

unsigned int SetThreadExecutionState(unsigned int flags)
{
    unsigned int previous = thread_state;
    thread_state = (flags & ES_CONTINUOUS) ? flags : (thread_state | flags);
    return previous;
}

int IsSystemResumeAutomatic(void)
{
    return 0;
}

void *LocalFree(void *memory)
{
    free(memory);
    return NULL;
}
