/* Stands in for the modem lines (DTR, RTS, ...) of the instrument's USB-serial adapter.
 * Loaded with LD_PRELOAD, it answers TIOCMGET and TIOCMSET where the terminal refuses them, as a
 * pseudo-terminal does, keeping the lines in a variable; every other ioctl goes through as it is. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET)
            *(int *)arg = lines;
        else
            lines = *(int *)arg;
        return 0;
    }
    return result;
}
