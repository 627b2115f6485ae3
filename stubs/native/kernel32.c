/* Stand-in for the two kernel32.dll functions of the power management part, built into
 * libkernel32.so for Mono (the service's exe.config maps kernel32.dll to it: Mono keeps that name).
 * SetThreadExecutionState keeps each thread's execution state and returns the previous one, as
 * Windows does (a thread starts with ES_CONTINUOUS). IsSystemResumeAutomatic answers whether the
 * last wake-up happened without a user: no wake-up happens here, so FALSE. */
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
