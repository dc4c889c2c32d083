/* Stand-in for a serial line's modem lines, preloaded (LD_PRELOAD) into a program that opens a
 * socat pty as a serial port: a pty has no modem lines, so the modem-line ioctls that Mono's
 * SerialPort makes (DTR, RTS) fail with "Inappropriate ioctl for device". Here they succeed,
 * and TIOCMGET reports DSR, CTS and carrier up; every other ioctl goes to the real one. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CAR;
        return 0;
    }
    return result;
}
