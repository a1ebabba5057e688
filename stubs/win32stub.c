/*
 * Stand-in for the Windows functions the program calls through P/Invoke (User32.dll and
 * msvcrt.dll), for running under Mono on Linux/X11. Mono loads it in place of those DLLs
 * through the <dllmap> entries in QuaveZa.dll.config and NativeUtility.dll.config.
 * It is not Windows: scrolling repaints the clip rectangle, the system caret is a no-op
 * (TextView draws its own caret), and the FPU control word is only remembered.
 */
#include <stddef.h>
#include <X11/Xlib.h>

typedef struct { int left, top, right, bottom; } RECT;

static Display *display;

/* ScrollWindowEx: repaint the clip rectangle (the whole window when none), which draws the
   same picture as scrolling the pixels and repainting the uncovered band. */
int ScrollWindowEx(unsigned long hWnd, int dx, int dy, const RECT *prcScroll, const RECT *prcClip,
                   void *hrgnUpdate, RECT *prcUpdate, unsigned int flags)
{
    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
        return 0; /* ERROR */
    if (prcClip != NULL)
        XClearArea(display, (Window)hWnd, prcClip->left, prcClip->top,
                   (unsigned)(prcClip->right - prcClip->left), (unsigned)(prcClip->bottom - prcClip->top), True);
    else
        XClearArea(display, (Window)hWnd, 0, 0, 0, 0, True);
    XFlush(display);
    return 2; /* SIMPLEREGION */
}

/* The system caret has no X11 counterpart. */
int CreateCaret(void *hWnd, void *hBitmap, int nWidth, int nHeight) { return 1; }
int DestroyCaret(void) { return 1; }
int ShowCaret(void *hWnd) { return 1; }
int HideCaret(void *hWnd) { return 1; }
int SetCaretPos(int x, int y) { return 1; }

int AllowSetForegroundWindow(int pid) { return 1; }

/* _controlfp: keeps the control word, starting with MSVC's default (_CW_DEFAULT). */
static unsigned int control_word = 0x0009001F;

unsigned int _controlfp(unsigned int val, unsigned int mask)
{
    control_word = (control_word & ~mask) | (val & mask);
    return control_word;
}
