/* Stand-in for Windows' user32.dll, built to libuser32.so: RegisterHotKey grabs a key combination on the
   X display (DISPLAY) and, when it is pressed, posts WM_HOTKEY to the Mono window that registered it, as
   Mono's X11 driver takes a posted message; UnregisterHotKey releases it. */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>

#define WM_HOTKEY 0x0312
#define MAX_HOT_KEYS 64

typedef struct
{
    Window window;
    int id;
    unsigned int modifiers, vk, mask;
    KeyCode keycode;
} HotKey;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *display;
static Atom postMessage;
static HotKey hotKeys[MAX_HOT_KEYS];
static int grabFailed;
static XErrorHandler previousHandler;

/* Caps Lock and Num Lock must not hide a combination. */
static const unsigned int locks[] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };

static int OnError(Display *errorDisplay, XErrorEvent *error)
{
    if (errorDisplay != display)
        return previousHandler ? previousHandler(errorDisplay, error) : 0;
    grabFailed = 1;
    return 0;
}

static void Post(HotKey *hotKey)
{
    XEvent message;
    memset(&message, 0, sizeof message);
    message.xclient.type = ClientMessage;
    message.xclient.window = hotKey->window;
    message.xclient.message_type = postMessage;
    message.xclient.format = 32;
    message.xclient.data.l[0] = hotKey->window;
    message.xclient.data.l[1] = WM_HOTKEY;
    message.xclient.data.l[2] = hotKey->id;
    message.xclient.data.l[3] = (hotKey->vk << 16) | hotKey->modifiers;
    XSendEvent(display, hotKey->window, False, NoEventMask, &message);
}

static void *Listen(void *unused)
{
    struct pollfd connection = { ConnectionNumber(display), POLLIN, 0 };
    for (;;)
    {
        poll(&connection, 1, 100);
        pthread_mutex_lock(&lock);
        while (XPending(display))
        {
            XEvent event;
            XNextEvent(display, &event);
            unsigned int state = event.xkey.state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask);
            for (int i = 0; event.type == KeyPress && i < MAX_HOT_KEYS; i++)
                if (hotKeys[i].window && hotKeys[i].keycode == event.xkey.keycode && hotKeys[i].mask == state)
                    Post(&hotKeys[i]);
            XFlush(display);
        }
        pthread_mutex_unlock(&lock);
    }
    return NULL;
}

static void Grab(HotKey *hotKey, int grab)
{
    for (int i = 0; i < 4; i++)
        if (grab)
            XGrabKey(display, hotKey->keycode, hotKey->mask | locks[i], DefaultRootWindow(display), False, GrabModeAsync, GrabModeAsync);
        else
            XUngrabKey(display, hotKey->keycode, hotKey->mask | locks[i], DefaultRootWindow(display));
}

static KeySym ToKeySym(unsigned int vk)
{
    if (vk >= 'A' && vk <= 'Z')
        return XK_a + vk - 'A';
    if (vk >= '0' && vk <= '9')
        return XK_0 + vk - '0';
    if (vk >= 0x70 && vk <= 0x7B)
        return XK_F1 + vk - 0x70;
    return NoSymbol;
}

int RegisterHotKey(void *hWnd, int id, unsigned int fsModifiers, unsigned int vk)
{
    HotKey hotKey = { (Window)(uintptr_t)hWnd, id, fsModifiers & 0xF, vk, 0, 0 };
    int slot = -1;
    pthread_mutex_lock(&lock);
    if (!display && (display = XOpenDisplay(NULL)))
    {
        pthread_t listener;
        postMessage = XInternAtom(display, "_SWF_PostMessageAtom", False);
        pthread_create(&listener, NULL, Listen, NULL);
        pthread_detach(listener);
    }
    hotKey.mask = (fsModifiers & 1 ? Mod1Mask : 0) | (fsModifiers & 2 ? ControlMask : 0)
        | (fsModifiers & 4 ? ShiftMask : 0) | (fsModifiers & 8 ? Mod4Mask : 0);
    hotKey.keycode = display && ToKeySym(vk) != NoSymbol ? XKeysymToKeycode(display, ToKeySym(vk)) : 0;
    for (int i = 0; hotKey.keycode && i < MAX_HOT_KEYS; i++)
    {
        if (hotKeys[i].window && hotKeys[i].keycode == hotKey.keycode && hotKeys[i].mask == hotKey.mask)
        {
            slot = -1;
            break;
        }
        if (!hotKeys[i].window && slot < 0)
            slot = i;
    }
    if (slot >= 0)
    {
        grabFailed = 0;
        previousHandler = XSetErrorHandler(OnError);
        Grab(&hotKey, 1);
        XSync(display, False);
        XSetErrorHandler(previousHandler);
        if (grabFailed)
        {
            Grab(&hotKey, 0);
            XFlush(display);
            slot = -1;
        }
        else
            hotKeys[slot] = hotKey;
    }
    pthread_mutex_unlock(&lock);
    return slot >= 0;
}

int UnregisterHotKey(void *hWnd, int id)
{
    int found = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_HOT_KEYS; i++)
    {
        if (hotKeys[i].window && hotKeys[i].window == (Window)(uintptr_t)hWnd && hotKeys[i].id == id)
        {
            Grab(&hotKeys[i], 0);
            XFlush(display);
            memset(&hotKeys[i], 0, sizeof(HotKey));
            found = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return found;
}
