/* Stand-in for the Windows library advapi32.dll (built as libadvapi32.so beside UpdatePackage.exe).
 * The token calls that enable the shutdown privilege: OpenProcessToken, LookupPrivilegeValue and
 * AdjustTokenPrivileges, kept on one token of this process. */
#include <string.h>

typedef struct { unsigned int LowPart; int HighPart; } LUID;
typedef struct { unsigned int PrivilegeCount; LUID Luid; unsigned int Attributes; } TOKEN_PRIVILEGES;

#define SE_SHUTDOWN_PRIVILEGE 19
#define TOKEN_ADJUST_PRIVILEGES 0x0020

static TOKEN_PRIVILEGES s_shutdown = { 1, { SE_SHUTDOWN_PRIVILEGE, 0 }, 0 };
static int s_token_access;

int OpenProcessToken(void *process, int desiredAccess, void **token)
{
    if (process != (void *) -1)
        return 0;
    s_token_access = desiredAccess;
    *token = &s_shutdown;
    return 1;
}

int LookupPrivilegeValue(const char *systemName, const char *name, LUID *luid)
{
    if (systemName != NULL || name == NULL || strcmp(name, "SeShutdownPrivilege") != 0)
        return 0;
    luid->LowPart = SE_SHUTDOWN_PRIVILEGE;
    luid->HighPart = 0;
    return 1;
}

int AdjustTokenPrivileges(void *token, int disableAll, TOKEN_PRIVILEGES *newState,
                          unsigned char bufferLength, TOKEN_PRIVILEGES *previousState,
                          unsigned char *returnLength)
{
    if (token != &s_shutdown || !(s_token_access & TOKEN_ADJUST_PRIVILEGES))
        return 0;
    if (previousState != NULL && bufferLength >= sizeof(TOKEN_PRIVILEGES)) {
        *previousState = s_shutdown;
        *returnLength = sizeof(TOKEN_PRIVILEGES);
    }
    if (disableAll)
        s_shutdown.Attributes = 0;
    else if (newState->PrivilegeCount == 1 && newState->Luid.LowPart == SE_SHUTDOWN_PRIVILEGE)
        s_shutdown.Attributes = newState->Attributes;
    else
        return 0;
    return 1;
}
