/* Stand-in for the user32.dll window calls that SST makes (FindWindow, SetWindowPos, MoveWindow,
 * GetWindowRect), which Mono lacks on Linux: the same calls done on X11 windows through Xlib.
 * Built into libuser32.so beside SST.exe, which Mono loads for DllImport("user32.dll").
 * A window handle is the X window id; a null or unknown handle makes a call fail (return 0). */
#include <stdint.h>
#include <strings.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define SWP_NOSIZE 0x0001

typedef struct { int left, top, right, bottom; } RECT;

static int failed;
static XErrorHandler previous;

static int on_error(Display *dpy, XErrorEvent *ev)
{
    (void)dpy; (void)ev;
    failed = 1;   /* an X error fails the call, it never ends the program */
    return 0;
}

static Display *open_display(void)
{
    Display *dpy = XOpenDisplay(NULL);
    if (dpy != NULL)
        previous = XSetErrorHandler(on_error);
    failed = 0;
    return dpy;
}

/* Waits for the display's answer, closes it and tells whether all went well. */
static int close_display(Display *dpy)
{
    XSync(dpy, False);
    int ok = !failed;
    XCloseDisplay(dpy);
    XSetErrorHandler(previous);
    return ok;
}

/* Opens the display and checks that the handle is a window on it. */
static Display *open_window(uintptr_t hwnd, XWindowAttributes *attr)
{
    Display *dpy;
    if (hwnd == 0 || (dpy = open_display()) == NULL)
        return NULL;
    if (!XGetWindowAttributes(dpy, (Window)hwnd, attr) || failed)
    {
        close_display(dpy);
        return NULL;
    }
    return dpy;
}

static Window find_class(Display *dpy, Window w, const char *name)
{
    XClassHint hint;
    Window root, parent, *children, found = 0;
    unsigned int count;
    if (XGetClassHint(dpy, w, &hint))
    {
        int match = (hint.res_name && strcasecmp(hint.res_name, name) == 0)
                 || (hint.res_class && strcasecmp(hint.res_class, name) == 0);
        XFree(hint.res_name);
        XFree(hint.res_class);
        if (match)
            return w;
    }
    if (!XQueryTree(dpy, w, &root, &parent, &children, &count))
        return 0;
    for (unsigned int i = 0; i < count && !found; i++)
        found = find_class(dpy, children[i], name);
    if (children)
        XFree(children);
    return found;
}

uintptr_t FindWindow(const char *lpClassName, const char *lpWindowName)
{
    (void)lpWindowName;
    Display *dpy;
    if (lpClassName == NULL || (dpy = open_display()) == NULL)
        return 0;
    Window found = find_class(dpy, DefaultRootWindow(dpy), lpClassName);
    close_display(dpy);
    return found;
}

/* Moves the window to x,y and, when resize is set, sizes it to width x height. */
static int place(uintptr_t hwnd, int x, int y, int width, int height, int resize)
{
    XWindowAttributes attr;
    Display *dpy = open_window(hwnd, &attr);
    if (dpy == NULL)
        return 0;
    if (resize)
        XMoveResizeWindow(dpy, (Window)hwnd, x, y, width, height);
    else
        XMoveWindow(dpy, (Window)hwnd, x, y);
    return close_display(dpy);
}

int SetWindowPos(uintptr_t hWnd, uintptr_t hWndInsertAfter, int X, int Y, int cx, int cy, unsigned int uFlags)
{
    (void)hWndInsertAfter;
    return place(hWnd, X, Y, cx, cy, !(uFlags & SWP_NOSIZE));
}

/* Mono's own runtime has a SetWindowPos too, so MoveWindow calls place() and not SetWindowPos. */
int MoveWindow(uintptr_t hWnd, int X, int Y, int Width, int Height, int Repaint)
{
    (void)Repaint;
    return place(hWnd, X, Y, Width, Height, 1);
}

int GetWindowRect(uintptr_t hwnd, RECT *rect)
{
    XWindowAttributes attr;
    Window child;
    int x, y;
    Display *dpy = open_window(hwnd, &attr);
    if (dpy == NULL)
        return 0;
    XTranslateCoordinates(dpy, (Window)hwnd, attr.root, 0, 0, &x, &y, &child);
    if (close_display(dpy))
    {
        rect->left   = x;
        rect->top    = y;
        rect->right  = x + attr.width;
        rect->bottom = y + attr.height;
        return 1;
    }
    return 0;
}
