/*
 * Stand-in for the ZigBee modem device (part of stubs/zigbee-modem): an LD_PRELOAD shim.
 * Mono's SerialPort sets DTR/RTS on open through the modem-line ioctls (TIOCMGET, TIOCMSET,
 * TIOCMBIS, TIOCMBIC), which a pseudo-terminal refuses. When the real call fails on a terminal,
 * the shim keeps the lines in a per-process word instead, so a socat pty opens like a COM port.
 * Every other ioctl, and these ones on a real serial port, go to libc unchanged.
 * Build: cc -shared -fPIC -o ptyshim.so ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	void *arg;
	int rc, saved_errno;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);

	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

	rc = real_ioctl(fd, request, arg);
	saved_errno = errno;
	if (rc == 0 || (saved_errno != EINVAL && saved_errno != ENOTTY) || !isatty(fd)) {
		errno = saved_errno;
		return rc;
	}

	switch (request) {
	case TIOCMGET: *(int *)arg = modem_lines; return 0;
	case TIOCMSET: modem_lines = *(int *)arg; return 0;
	case TIOCMBIS: modem_lines |= *(int *)arg; return 0;
	case TIOCMBIC: modem_lines &= ~*(int *)arg; return 0;
	}
	errno = saved_errno;
	return rc;
}
