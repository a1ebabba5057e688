/*
 * Stand-in for the Windows functions the program calls through P/Invoke (User32.dll and
 * msvcrt.dll), for running under Mono on Linux/X11. Mono loads it in place of those DLLs
 * through the <dllmap> entries in QuaveZa.dll.config and NativeUtility.dll.config.
 * It is not Windows: scrolling repaints the clip rectangle, the system caret is a solid
 * child window of its owner (it does not blink), and the FPU control word is only remembered.
 */
#include <stddef.h>
#include <X11/Xlib.h>

typedef struct { int left, top, right, bottom; } RECT;

static Display *display;
static XErrorHandler previous_handler;

/* Errors on the stand-in's own connection (e.g. a caret whose owner window is already gone)
   are ignored; all others go to the handler that was there before (Mono's). */
static int ignore_own_errors(Display *d, XErrorEvent *e)
{
    if (d == display)
        return 0;
    return previous_handler != NULL ? previous_handler(d, e) : 0;
}

static int open_display(void)
{
    if (display != NULL)
        return 1;
    if ((display = XOpenDisplay(NULL)) == NULL)
        return 0;
    previous_handler = XSetErrorHandler(ignore_own_errors);
    return 1;
}

/* ScrollWindowEx: repaint the clip rectangle (the whole window when none), which draws the
   same picture as scrolling the pixels and repainting the uncovered band. */
int ScrollWindowEx(unsigned long hWnd, int dx, int dy, const RECT *prcScroll, const RECT *prcClip,
                   void *hrgnUpdate, RECT *prcUpdate, unsigned int flags)
{
    if (!open_display())
        return 0; /* ERROR */
    if (prcClip != NULL)
        XClearArea(display, (Window)hWnd, prcClip->left, prcClip->top,
                   (unsigned)(prcClip->right - prcClip->left), (unsigned)(prcClip->bottom - prcClip->top), True);
    else
        XClearArea(display, (Window)hWnd, 0, 0, 0, 0, True);
    XFlush(display);
    return 2; /* SIMPLEREGION */
}

/* The system caret: one per thread, a black child window of its owner that takes no
   events. It is created hidden and shows once ShowCaret has caught up with HideCaret. */
static __thread Window caret_owner, caret_window;
static __thread int caret_hide_count;

int DestroyCaret(void)
{
    if (caret_window == 0)
        return 0;
    XDestroyWindow(display, caret_window);
    XFlush(display);
    caret_owner = caret_window = 0;
    return 1;
}

int CreateCaret(unsigned long hWnd, void *hBitmap, int nWidth, int nHeight)
{
    if (!open_display())
        return 0;
    DestroyCaret();
    unsigned long black = BlackPixel(display, DefaultScreen(display));
    caret_window = XCreateSimpleWindow(display, (Window)hWnd, 0, 0,
                                       (unsigned)(nWidth > 0 ? nWidth : 1), (unsigned)(nHeight > 0 ? nHeight : 1), 0, black, black);
    caret_owner = (Window)hWnd;
    caret_hide_count = 1;
    XFlush(display);
    return 1;
}

/* ShowCaret and HideCaret act on the caret of hWnd, or on this thread's caret when hWnd is 0. */
int ShowCaret(unsigned long hWnd)
{
    if (caret_window == 0 || (hWnd != 0 && (Window)hWnd != caret_owner) || caret_hide_count == 0)
        return 0;
    if (--caret_hide_count == 0)
    {
        XMapRaised(display, caret_window);
        XFlush(display);
    }
    return 1;
}

int HideCaret(unsigned long hWnd)
{
    if (caret_window == 0 || (hWnd != 0 && (Window)hWnd != caret_owner))
        return 0;
    if (caret_hide_count++ == 0)
    {
        XUnmapWindow(display, caret_window);
        XFlush(display);
    }
    return 1;
}

/* x and y are client coordinates of the owner window. */
int SetCaretPos(int x, int y)
{
    if (caret_window == 0)
        return 0;
    XMoveWindow(display, caret_window, x, y);
    XFlush(display);
    return 1;
}

int AllowSetForegroundWindow(int pid) { return 1; }

/* _controlfp: keeps the control word, starting with MSVC's default (_CW_DEFAULT). */
static unsigned int control_word = 0x0009001F;

unsigned int _controlfp(unsigned int val, unsigned int mask)
{
    control_word = (control_word & ~mask) | (val & mask);
    return control_word;
}
