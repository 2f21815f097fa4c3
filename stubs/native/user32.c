/* Stand-in for user32.dll under Mono: Mono's Windows Forms has no Win32 windows behind its
 * controls, so these messages have no one to reach. GetComboBoxInfo reports no edit child,
 * SendMessage is answered with 0 and DestroyIcon frees nothing (no icon handles are made). */
#include <stdint.h>
#include <string.h>

int GetComboBoxInfo(void *hwnd, int32_t *info)
{
    /* Keep cbSize, clear the rest: the caller then sends to a null window. */
    memset(info + 1, 0, (size_t)info[0] > sizeof(int32_t) ? (size_t)info[0] - sizeof(int32_t) : 0);
    return 0;
}

intptr_t SendMessage(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam)
{
    return 0;
}

int DestroyIcon(void *icon)
{
    return 1;
}
