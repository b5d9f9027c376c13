/* Stand-in for the Windows library user32.dll (built as libuser32.so beside UpdatePackage.exe).
 * GetSystemMenu and EnableMenuItem keep the state of the window menu's items that the wizard greys
 * while the update runs; ExitWindowsEx never restarts this machine: it reports the request on
 * stderr and answers success. */
#include <stdio.h>

#define MF_GRAYED 1
#define MAX_ITEMS 16

static int s_items[MAX_ITEMS];
static int s_states[MAX_ITEMS];
static int s_count;

void *GetSystemMenu(void *hWnd, int bRevert)
{
    (void) bRevert;
    return hWnd;   /* one system menu per window: the window handle stands for it */
}

/* Sets the item's state and answers its previous state, or -1 when no more items can be kept. */
int EnableMenuItem(void *hMenu, int item, int enable)
{
    int previous;
    int i = 0;
    (void) hMenu;

    while (i < s_count && s_items[i] != item)
        i++;
    if (i == s_count) {
        if (s_count == MAX_ITEMS)
            return -1;
        s_items[s_count] = item;
        s_states[s_count++] = 0;
    }
    previous = s_states[i];
    s_states[i] = enable & MF_GRAYED;
    return previous;
}

int ExitWindowsEx(int uFlags, int dwReason)
{
    fprintf(stderr, "ExitWindowsEx: restart requested (flags 0x%x, reason 0x%08x); this machine is not restarted\n",
            (unsigned int) uFlags, (unsigned int) dwReason);
    fflush(stderr);
    return 1;
}
