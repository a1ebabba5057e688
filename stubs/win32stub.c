/*
 * Stand-in for the Windows functions the program calls through P/Invoke (User32.dll and
 * msvcrt.dll), for running under Mono on Linux/X11. Mono loads it in place of those DLLs
 * through the <dllmap> entries in QuaveZa.dll.config, QuaveZa.Forms.dll.config and
 * NativeUtility.dll.config. It is not Windows: scrolling repaints the clip rectangle, the
 * system caret is a solid child window of its owner (it does not blink), windows have no
 * Win32 style, menu or frame, and the FPU control word is only remembered.
 */
#include <stddef.h>
#include <X11/Xlib.h>

typedef struct { int left, top, right, bottom; } RECT;

static Display *display;
static XErrorHandler previous_handler;
static int own_error;

/* Errors on the stand-in's own connection (e.g. a caret whose owner window is already gone)
   are only counted; all others go to the handler that was there before (Mono's). */
static int ignore_own_errors(Display *d, XErrorEvent *e)
{
    if (d == display)
    {
        own_error++;
        return 0;
    }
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
   events. It is created hidden and shows once ShowCaret has caught up with HideCaret.
   Mono may not have sent a new owner window to the X server yet, so the child window is
   made on the first call that finds the owner there. */
static __thread Window caret_owner, caret_window;
static __thread int caret_created, caret_width, caret_height, caret_x, caret_y, caret_hide_count;

static int caret_window_ready(void)
{
    if (caret_window == 0 && caret_created)
    {
        unsigned long black = BlackPixel(display, DefaultScreen(display));
        XSync(display, False); /* errors of earlier requests are not this window's */
        own_error = 0;
        Window w = XCreateSimpleWindow(display, caret_owner, caret_x, caret_y,
                                       (unsigned)caret_width, (unsigned)caret_height, 0, black, black);
        XSync(display, False);
        if (own_error != 0)
            return 0;
        caret_window = w;
        if (caret_hide_count == 0)
            XMapRaised(display, caret_window);
        XFlush(display);
    }
    return caret_window != 0;
}

int DestroyCaret(void)
{
    if (!caret_created)
        return 0;
    if (caret_window != 0)
    {
        XDestroyWindow(display, caret_window);
        XFlush(display);
    }
    caret_owner = caret_window = 0;
    caret_created = 0;
    return 1;
}

int CreateCaret(unsigned long hWnd, void *hBitmap, int nWidth, int nHeight)
{
    if (!open_display())
        return 0;
    DestroyCaret();
    caret_owner = (Window)hWnd;
    caret_created = 1;
    caret_width = nWidth > 0 ? nWidth : 1;
    caret_height = nHeight > 0 ? nHeight : 1;
    caret_x = caret_y = 0;
    caret_hide_count = 1;
    caret_window_ready();
    return 1;
}

/* ShowCaret and HideCaret act on the caret of hWnd, or on this thread's caret when hWnd is 0. */
int ShowCaret(unsigned long hWnd)
{
    if (!caret_created || (hWnd != 0 && (Window)hWnd != caret_owner) || caret_hide_count == 0)
        return 0;
    if (--caret_hide_count == 0 && caret_window_ready())
    {
        XMapRaised(display, caret_window);
        XFlush(display);
    }
    return 1;
}

int HideCaret(unsigned long hWnd)
{
    if (!caret_created || (hWnd != 0 && (Window)hWnd != caret_owner))
        return 0;
    if (caret_hide_count++ == 0 && caret_window != 0)
    {
        XUnmapWindow(display, caret_window);
        XFlush(display);
    }
    return 1;
}

/* x and y are client coordinates of the owner window. */
int SetCaretPos(int x, int y)
{
    if (!caret_created)
        return 0;
    caret_x = x;
    caret_y = y;
    if (caret_window_ready())
    {
        XMoveWindow(display, caret_window, x, y);
        XFlush(display);
    }
    return 1;
}

int AllowSetForegroundWindow(int pid) { return 1; }

/* An X window has no Win32 style, menu or frame here: GetWindowLong gives 0, GetMenu NULL,
   and AdjustWindowRectEx leaves the client rectangle as it is. */
int GetWindowLong(unsigned long hWnd, int nIndex) { return 0; }

void *GetMenu(unsigned long hWnd) { return NULL; }

int AdjustWindowRectEx(RECT *lpRect, int dwStyle, int bMenu, int dwExStyle) { return 1; }

/* _controlfp: keeps the control word, starting with MSVC's default (_CW_DEFAULT). */
static unsigned int control_word = 0x0009001F;

unsigned int _controlfp(unsigned int val, unsigned int mask)
{
    control_word = (control_word & ~mask) | (val & mask);
    return control_word;
}
