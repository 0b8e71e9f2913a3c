/* Stand-in (LD_PRELOAD library): the serial-port ioctls a pseudo-terminal lacks.
 * Mono's SerialPort.Open sets the modem lines (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC) and, for a rate
 * with no Bxxx constant such as 1,250,000 baud, a custom divisor (TIOCGSERIAL/TIOCSSERIAL); a pty
 * answers those with ENOTTY. For pty file descriptors only, this library answers them in the
 * device's place from per-fd state; every other call goes to the real ioctl.
 * Use: LD_PRELOAD=/path/to/libptyserial.so mono Program.exe */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <linux/serial.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <unistd.h>

#define MAX_FDS 4096

struct line_state {
	int used;
	int modem;                 /* TIOCM_* bits */
	struct serial_struct ser;  /* what TIOCSSERIAL last set */
};

static struct line_state lines[MAX_FDS];

/* Unix98 pty slaves have majors 136..143; the master (ptmx) is 5:2. */
static int is_pty(int fd)
{
	struct stat st;
	if (fd < 0 || fd >= MAX_FDS || fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
		return 0;
	unsigned int ma = major(st.st_rdev);
	return (ma >= 136 && ma <= 143) || (ma == 5 && minor(st.st_rdev) == 2);
}

static struct line_state *state_of(int fd)
{
	struct line_state *s = &lines[fd];
	if (!s->used) {
		memset(s, 0, sizeof *s);
		s->used = 1;
		s->modem = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
		s->ser.type = PORT_16550A;
		s->ser.line = fd;
		s->ser.baud_base = 3000000;
		s->ser.xmit_fifo_size = 16;
	}
	return s;
}

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	va_start(ap, request);
	void *arg = va_arg(ap, void *);
	va_end(ap);

	switch (request) {
	case TIOCMGET: case TIOCMSET: case TIOCMBIS: case TIOCMBIC:
	case TIOCGSERIAL: case TIOCSSERIAL:
		if (is_pty(fd)) {
			struct line_state *s = state_of(fd);
			if (!arg) { errno = EFAULT; return -1; }
			switch (request) {
			case TIOCMGET: *(int *)arg = s->modem; break;
			case TIOCMSET: s->modem = *(int *)arg; break;
			case TIOCMBIS: s->modem |= *(int *)arg; break;
			case TIOCMBIC: s->modem &= ~*(int *)arg; break;
			case TIOCGSERIAL: *(struct serial_struct *)arg = s->ser; break;
			case TIOCSSERIAL: s->ser = *(struct serial_struct *)arg; break;
			}
			return 0;
		}
	}
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	return real_ioctl(fd, request, arg);
}

/* A closed descriptor's number is handed out again: forget its line state. */
int close(int fd)
{
	static int (*real_close)(int);
	if (fd >= 0 && fd < MAX_FDS)
		lines[fd].used = 0;
	if (!real_close)
		real_close = (int (*)(int))dlsym(RTLD_NEXT, "close");
	return real_close(fd);
}
