/*
 * Stand-in for the modem-control lines (DTR, RTS, CTS, DSR, ...) of a serial port, on a pseudo-terminal. Not part
 * of the program: the tests preload it (LD_PRELOAD) so that Mono's SerialPort opens one end of a socat pty pair.
 *
 * Mono's SerialPort sets DTR and RTS when it opens a port (TIOCMGET, then TIOCMSET). A pseudo-terminal has no modem
 * lines, and Linux since 5.13 answers those requests with ENOTTY, which Mono takes as a failure. Here, when a terminal
 * answers ENOTTY to them, each descriptor keeps its own line bits instead.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

#define MAX_DESCRIPTORS 4096

static int lines[MAX_DESCRIPTORS];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list arguments;
    int *bits;
    int result;

    va_start(arguments, request);
    bits = va_arg(arguments, int *);
    va_end(arguments);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, bits);
    if (result == -1 && errno == ENOTTY && fd >= 0 && fd < MAX_DESCRIPTORS && isatty(fd))
    {
        switch (request)
        {
        case TIOCMGET: *bits = lines[fd]; return 0;
        case TIOCMSET: lines[fd] = *bits; return 0;
        case TIOCMBIS: lines[fd] |= *bits; return 0;
        case TIOCMBIC: lines[fd] &= ~*bits; return 0;
        }
        errno = ENOTTY;
    }
    return result;
}
