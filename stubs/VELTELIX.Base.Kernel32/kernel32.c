/* Stand-in for the two kernel32.dll exports VELTELIX.Base (011) calls on its jobs' paths under Mono on Linux,
 * where there is no kernel32. Built by 011's build with gcc as libveltelixbase-kernel32.so and mapped from
 * "kernel32.dll" by VELTELIX.Base.dll.config's dllmap; other kernel32 exports stay missing (the named-pipe,
 * shared-memory and child-process classes need Windows).
 *   GetCurrentProcessId()                 - the process id (getpid).
 *   ProcessIdToSessionId(pid, *session)   - the session of a process: here its Unix session id (getsid);
 *                                           returns 0 (FALSE) when the process does not exist. */
#include <unistd.h>
#include <sys/types.h>

int GetCurrentProcessId(void)
{
    return (int)getpid();
}

int ProcessIdToSessionId(int processId, int *sessionId)
{
    pid_t sid = getsid((pid_t)processId);
    if (sid < 0 || sessionId == 0)
        return 0;
    *sessionId = (int)sid;
    return 1;
}
