/* Stand-in for the Windows library kernel32.dll (built as libkernel32.so beside UpdatePackage.exe).
 * Only GetCurrentProcess, which answers the pseudo handle of the calling process, as on Windows. */
void *GetCurrentProcess(void)
{
    return (void *) -1;
}
