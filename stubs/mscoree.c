/* Stand-in for the Windows library mscoree.dll (built as libmscoree.so beside UpdatePackage.exe).
 * Only GetCORSystemDirectory: it answers, as UTF-16 text, the folder this library lies in, which is
 * where the build puts the ngen.exe stand-in. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <string.h>

#define S_OK 0
#define E_FAIL ((int) 0x80004005)
#define E_NOT_SUFFICIENT_BUFFER ((int) 0x8007007A)

int GetCORSystemDirectory(unsigned short *buffer, int cchBuffer, int *dwLength)
{
    Dl_info info;
    const char *end;
    int length;

    if (dladdr((void *) GetCORSystemDirectory, &info) == 0 || info.dli_fname == NULL)
        return E_FAIL;
    end = strrchr(info.dli_fname, '/');
    length = end ? (int) (end - info.dli_fname) + 1 : 0;   /* the folder with its trailing '/' */
    *dwLength = length + 1;
    if (length + 1 > cchBuffer)
        return E_NOT_SUFFICIENT_BUFFER;
    for (int i = 0; i < length; i++)
        buffer[i] = (unsigned char) info.dli_fname[i];   /* the build path is plain ASCII */
    buffer[length] = 0;
    return S_OK;
}
