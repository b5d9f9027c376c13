/* Stand-in for the Windows library shell32.dll (built as libshell32.so beside UpdatePackage.exe).
 * Only SHGetFolderPath, for the common documents folder that Globals.DetectAllUsersNcDir asks for.
 * The folder is taken from the setting COMMON_DOCUMENTS_DIR (an environment variable); with
 * CSIDL_FLAG_CREATE it is created when missing. */
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define CSIDL_COMMON_DOCUMENTS 46
#define CSIDL_FLAG_CREATE 0x8000
#define S_OK 0
#define E_FAIL ((int) 0x80004005)
#define E_INVALIDARG ((int) 0x80070057)
#define MAX_PATH 260

/* Creates every missing folder of path, like mkdir -p. */
static int create_folders(const char *path)
{
    char buffer[MAX_PATH];
    strncpy(buffer, path, sizeof buffer - 1);
    buffer[sizeof buffer - 1] = '\0';
    for (char *p = buffer + 1; *p; p++) {
        if (*p == '/') {
            *p = '\0';
            if (mkdir(buffer, 0755) != 0 && errno != EEXIST)
                return -1;
            *p = '/';
        }
    }
    return (mkdir(buffer, 0755) != 0 && errno != EEXIST) ? -1 : 0;
}

int SHGetFolderPath(void *hwnd, int csidl, void *token, unsigned int flags, char *path)
{
    const char *folder = getenv("COMMON_DOCUMENTS_DIR");
    struct stat info;
    (void) hwnd; (void) token; (void) flags;

    if ((csidl & ~CSIDL_FLAG_CREATE) != CSIDL_COMMON_DOCUMENTS)
        return E_INVALIDARG;
    if (folder == NULL || *folder == '\0' || strlen(folder) >= MAX_PATH)
        return E_FAIL;
    if ((csidl & CSIDL_FLAG_CREATE) && create_folders(folder) != 0)
        return E_FAIL;
    if (stat(folder, &info) != 0 || !S_ISDIR(info.st_mode))
        return E_FAIL;
    strcpy(path, folder);
    return S_OK;
}
