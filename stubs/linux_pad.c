// Stand-in for a Linux joystick: pads behind the libudev calls that enumerate and monitor them, the libc calls on their
// device nodes (open, close, ioctl, read, write) and libsteam_api's SteamAPI_IsSteamRunning. A test sets the pads up
// through the standin_* and pad_* functions; nothing a pad reports is fixed here.
// .NET binds each P/Invoke once per process, so the tests map the back-end's libudev.so.1, libc.so.6 and libsteam_api
// here for the whole run: every call about a handle or fd that is not the stand-in's goes on to the real library, and
// udev_new answers with the stand-in's context only while a test has switched it on. fcntl and select are libc's own,
// found through this library's dependency on libc: a pad's fd is a /dev/null fd, the monitor's fd a pipe.
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <sys/ioctl.h>
#include <unistd.h>
#include <linux/input.h>

#define PADS 4
#define FDS 4096
#define QUEUE 64
#define REAL(lib, f) ({ static __typeof__(&f) p; if (!p) p = (__typeof__(&f))dlsym(dlopen(lib, RTLD_NOW), #f); p; })
#define LIBC(f) REAL("libc.so.6", f)
#define UDEV(f) REAL("libudev.so.1", f)

struct pad {
	int present, joystick, axes, rels, min, max, buttons, hats, rumble, queued, effect, strong, weak, plays;
	char name[64], vid[8], pid[8], syspath[64], parentpath[64], sysname[16], parentname[16], sysnum[8], devnode[32];
	unsigned char keys[KEY_MAX / 8 + 1];
	int abs[ABS_CNT];
	struct input_event queue[QUEUE];
};

// A udev device: a pad's event node, its input parent, or the event node as the monitor hands it on.
struct node { int pad, parent; const char *action; };

static struct pad pads[PADS];
static struct { char context, enumerator, monitor, entries[PADS]; struct node nodes[PADS], parents[PADS], events[PADS]; } S;
static int on, steam, hotplug[2] = { -1, -1 }, fdpad[FDS], fdflags[FDS];

#define MINE(p) ((char *)(p) >= (char *)&S && (char *)(p) < (char *)(&S + 1))
#define NODE(d) ((struct node *)(d))
#define PAD(d) (&pads[NODE(d)->pad])

/* Set-up, called by the tests. */

// Off unplugs and forgets every pad and closes the monitor's pipe.
void standin_switch(int state) {
	on = state;
	if (state) return;
	memset(pads, 0, sizeof pads);
	if (hotplug[0] >= 0) { LIBC(close)(hotplug[0]); LIBC(close)(hotplug[1]); }
	hotplug[0] = hotplug[1] = -1;
}

void standin_steam(int running) { steam = running; }

void pad_set(int i, const char *name, int vendor, int product, int joystick, int axes, int min, int max, int buttons, int hats, int rumble) {
	struct pad *p = &pads[i];
	memset(p, 0, sizeof *p);
	snprintf(p->name, sizeof p->name, "%s", name);
	snprintf(p->vid, sizeof p->vid, "%04x", vendor);
	snprintf(p->pid, sizeof p->pid, "%04x", product);
	snprintf(p->parentpath, sizeof p->parentpath, "/sys/devices/virtual/input/input%d", i);
	snprintf(p->syspath, sizeof p->syspath, "/sys/devices/virtual/input/input%d/event%d", i, i);
	snprintf(p->parentname, sizeof p->parentname, "input%d", i);
	snprintf(p->sysname, sizeof p->sysname, "event%d", i);
	snprintf(p->sysnum, sizeof p->sysnum, "%d", i);
	snprintf(p->devnode, sizeof p->devnode, "/dev/input/event%d", i);
	p->joystick = joystick; p->axes = axes; p->min = min; p->max = max;
	p->buttons = buttons; p->hats = hats; p->rumble = rumble; p->effect = -1;
	S.nodes[i] = (struct node){ i, 0, NULL };
	S.parents[i] = (struct node){ i, 1, NULL };
	S.events[i] = (struct node){ i, 0, NULL };
}

// Gives a pad relative axes, REL_X onwards, besides its absolute ones.
void pad_rel(int i, int rels) { pads[i].rels = rels; }

// Plugs a pad in or out; once the monitor exists, the change reaches it through its pipe.
void pad_plug(int i, int present) {
	unsigned char b = i << 1 | !!present;
	pads[i].present = present;
	if (hotplug[1] >= 0) LIBC(write)(hotplug[1], &b, 1);
}

// Queues an input event for the pad's node; the state EVIOCGKEY and EVIOCGABS report follows it. A full queue is
// dropped for SYN_DROPPED, as evdev does.
void pad_event(int i, int type, int code, int value) {
	struct pad *p = &pads[i];
	if (p->queued == QUEUE) p->queue[0] = (struct input_event){ .type = EV_SYN, .code = SYN_DROPPED }, p->queued = 1;
	p->queue[p->queued++] = (struct input_event){ .type = type, .code = code, .value = value };
	if (type == EV_KEY && code <= KEY_MAX) {
		if (value) p->keys[code / 8] |= 1 << code % 8;
		else p->keys[code / 8] &= ~(1 << code % 8);
	}
	if (type == EV_ABS && code < ABS_CNT) p->abs[code] = value;
}

// The motor levels of the last rumble effect uploaded; returns how often an uploaded effect was played.
int pad_rumble(int i, int *strong, int *weak) {
	*strong = pads[i].strong;
	*weak = pads[i].weak;
	return pads[i].plays;
}

// How many of the pad's nodes are open.
int pad_open(int i) {
	int n = 0;
	for (int fd = 0; fd < FDS; fd++) n += fdpad[fd] == i + 1;
	return n;
}

/* libsteam_api */

int SteamAPI_IsSteamRunning(void) { return steam; }

/* libudev: enumeration */

// Without the real libudev there is no context, and the back-end finds no devices.
void *udev_new(void) { return on ? &S.context : UDEV(udev_new) ? UDEV(udev_new)() : NULL; }
void *udev_unref(void *u) { return MINE(u) ? NULL : UDEV(udev_unref)(u); }
void *udev_enumerate_new(void *u) { return MINE(u) ? &S.enumerator : UDEV(udev_enumerate_new)(u); }
void *udev_enumerate_unref(void *e) { return MINE(e) ? NULL : UDEV(udev_enumerate_unref)(e); }
int udev_enumerate_add_match_subsystem(void *e, const char *s) { return MINE(e) ? 0 : UDEV(udev_enumerate_add_match_subsystem)(e, s); }
int udev_enumerate_add_match_sysname(void *e, const char *s) { return MINE(e) ? 0 : UDEV(udev_enumerate_add_match_sysname)(e, s); }
int udev_enumerate_scan_devices(void *e) { return MINE(e) ? 0 : UDEV(udev_enumerate_scan_devices)(e); }

static void *entry_from(int i) {
	for (; i < PADS; i++) if (pads[i].present) return &S.entries[i];
	return NULL;
}

void *udev_enumerate_get_list_entry(void *e) { return MINE(e) ? entry_from(0) : UDEV(udev_enumerate_get_list_entry)(e); }
void *udev_list_entry_get_next(void *l) { return MINE(l) ? entry_from((char *)l - S.entries + 1) : UDEV(udev_list_entry_get_next)(l); }
const char *udev_list_entry_get_name(void *l) { return MINE(l) ? pads[(char *)l - S.entries].syspath : UDEV(udev_list_entry_get_name)(l); }

void *udev_device_new_from_syspath(void *u, const char *path) {
	if (!MINE(u)) return UDEV(udev_device_new_from_syspath)(u, path);
	for (int i = 0; i < PADS; i++) if (pads[i].present && !strcmp(path, pads[i].syspath)) return &S.nodes[i];
	return NULL;
}

void *udev_device_unref(void *d) { return MINE(d) ? NULL : UDEV(udev_device_unref)(d); }
void *udev_device_get_parent(void *d) { return MINE(d) ? (NODE(d)->parent ? NULL : &S.parents[NODE(d)->pad]) : UDEV(udev_device_get_parent)(d); }
const char *udev_device_get_subsystem(void *d) { return MINE(d) ? "input" : UDEV(udev_device_get_subsystem)(d); }
const char *udev_device_get_devtype(void *d) { return MINE(d) ? NULL : UDEV(udev_device_get_devtype)(d); }
const char *udev_device_get_syspath(void *d) { return MINE(d) ? (NODE(d)->parent ? PAD(d)->parentpath : PAD(d)->syspath) : UDEV(udev_device_get_syspath)(d); }
const char *udev_device_get_sysname(void *d) { return MINE(d) ? (NODE(d)->parent ? PAD(d)->parentname : PAD(d)->sysname) : UDEV(udev_device_get_sysname)(d); }
const char *udev_device_get_sysnum(void *d) { return MINE(d) ? PAD(d)->sysnum : UDEV(udev_device_get_sysnum)(d); }
const char *udev_device_get_devnode(void *d) { return MINE(d) ? (NODE(d)->parent ? NULL : PAD(d)->devnode) : UDEV(udev_device_get_devnode)(d); }
const char *udev_device_get_action(void *d) { return MINE(d) ? NODE(d)->action : UDEV(udev_device_get_action)(d); }
int udev_device_get_is_initialized(void *d) { return MINE(d) ? 1 : UDEV(udev_device_get_is_initialized)(d); }

const char *udev_device_get_property_value(void *d, const char *key) {
	if (!MINE(d)) return UDEV(udev_device_get_property_value)(d, key);
	return PAD(d)->joystick && !strcmp(key, "ID_INPUT_JOYSTICK") ? "1" : NULL;
}

// The input parent holds the name and ids; every other attribute is missing.
const char *udev_device_get_sysattr_value(void *d, const char *key) {
	if (!MINE(d)) return UDEV(udev_device_get_sysattr_value)(d, key);
	if (!NODE(d)->parent) return NULL;
	return !strcmp(key, "name") ? PAD(d)->name : !strcmp(key, "id/vendor") ? PAD(d)->vid : !strcmp(key, "id/product") ? PAD(d)->pid : NULL;
}

/* libudev: the monitor */

void *udev_monitor_new_from_netlink(void *u, const char *name) {
	if (!MINE(u)) return UDEV(udev_monitor_new_from_netlink)(u, name);
	return hotplug[0] >= 0 || !pipe(hotplug) ? &S.monitor : NULL;
}

void *udev_monitor_unref(void *m) { return MINE(m) ? NULL : UDEV(udev_monitor_unref)(m); }
int udev_monitor_filter_add_match_subsystem_devtype(void *m, const char *s, const char *t) { return MINE(m) ? 0 : UDEV(udev_monitor_filter_add_match_subsystem_devtype)(m, s, t); }
int udev_monitor_enable_receiving(void *m) { return MINE(m) ? 0 : UDEV(udev_monitor_enable_receiving)(m); }
int udev_monitor_get_fd(void *m) { return MINE(m) ? hotplug[0] : UDEV(udev_monitor_get_fd)(m); }

void *udev_monitor_receive_device(void *m) {
	unsigned char b;
	if (!MINE(m)) return UDEV(udev_monitor_receive_device)(m);
	if (LIBC(read)(hotplug[0], &b, 1) != 1) return NULL;
	S.events[b >> 1].action = b & 1 ? "add" : "remove";
	return &S.events[b >> 1];
}

/* libc on the pads' nodes */

static struct pad *padfd(int fd) { return fd >= 0 && fd < FDS && fdpad[fd] ? &pads[fdpad[fd] - 1] : NULL; }

int open(const char *path, int flags, ...) {
	va_list ap;
	va_start(ap, flags);
	int mode = va_arg(ap, int);
	va_end(ap);
	for (int i = 0; i < PADS; i++) {
		if (!pads[i].present || strcmp(path, pads[i].devnode)) continue;
		int fd = LIBC(open)("/dev/null", flags & O_ACCMODE);
		if (fd >= FDS) { LIBC(close)(fd); errno = EMFILE; return -1; }
		if (fd >= 0) { fdpad[fd] = i + 1; fdflags[fd] = flags; }
		return fd;
	}
	return LIBC(open)(path, flags, mode);
}

int close(int fd) {
	if (fd >= 0 && fd < FDS) fdpad[fd] = 0;
	return LIBC(close)(fd);
}

static void set_bits(void *buf, int len, int from, int count) {
	for (int b = from; b < from + count && b < len * 8; b++) ((unsigned char *)buf)[b / 8] |= 1 << b % 8;
}

// EVIOCGBIT for keys, absolute and relative axes and force feedback, EVIOCGKEY, EVIOCGABS, EVIOCGEFFECTS and EVIOCSFF (rumble).
// Buttons are BTN_SOUTH onwards, axes ABS_X onwards, hats ABS_HAT0X/Y onwards (-1..1).
int ioctl(int fd, unsigned long req, ...) {
	va_list ap;
	va_start(ap, req);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	struct pad *p = padfd(fd);
	if (!p) return LIBC(ioctl)(fd, req, arg);
	int nr = _IOC_NR(req), len = _IOC_SIZE(req);
	if (!p->present) { errno = ENODEV; return -1; }
	if (_IOC_TYPE(req) == 'E' && nr == _IOC_NR(EVIOCGKEY(0))) {
		memset(arg, 0, len);
		memcpy(arg, p->keys, len < (int)sizeof p->keys ? len : (int)sizeof p->keys);
		return len;
	}
	if (_IOC_TYPE(req) == 'E' && nr >= 0x20 && nr < 0x40) {
		memset(arg, 0, len);
		if (nr == 0x20 + EV_KEY) set_bits(arg, len, BTN_SOUTH, p->buttons);
		if (nr == 0x20 + EV_ABS) { set_bits(arg, len, ABS_X, p->axes); set_bits(arg, len, ABS_HAT0X, 2 * p->hats); }
		if (nr == 0x20 + EV_REL) set_bits(arg, len, REL_X, p->rels);
		if (nr == 0x20 + EV_FF && p->rumble) set_bits(arg, len, FF_RUMBLE, 1);
		return len;
	}
	if (req == EVIOCGABS(nr - 0x40) && nr >= 0x40 && nr < 0x40 + ABS_CNT) {
		int code = nr - 0x40, hat = code >= ABS_HAT0X && code < ABS_HAT0X + 2 * p->hats;
		if (code >= p->axes && !hat) { errno = EINVAL; return -1; }
		*(struct input_absinfo *)arg = (struct input_absinfo){ .value = p->abs[code], .minimum = hat ? -1 : p->min, .maximum = hat ? 1 : p->max };
		return 0;
	}
	if (req == EVIOCGEFFECTS) { *(int *)arg = p->rumble ? 16 : 0; return 0; }
	if (_IOC_TYPE(req) == 'E' && nr == _IOC_NR(EVIOCSFF) && p->rumble && ((struct ff_effect *)arg)->type == FF_RUMBLE) {
		struct ff_effect *e = arg;
		if (e->id < 0) e->id = 0;
		p->effect = e->id;
		p->strong = e->u.rumble.strong_magnitude;
		p->weak = e->u.rumble.weak_magnitude;
		return 0;
	}
	errno = EINVAL;
	return -1;
}

// Hands on the queued events, as many as fit; EAGAIN when none are left (the back-end opens non-blocking).
ssize_t read(int fd, void *buf, size_t n) {
	struct pad *p = padfd(fd);
	if (!p) return LIBC(read)(fd, buf, n);
	if (!p->present) { errno = ENODEV; return -1; }
	int count = n / sizeof *p->queue < (size_t)p->queued ? (int)(n / sizeof *p->queue) : p->queued;
	if (!count) { errno = EAGAIN; return -1; }
	memcpy(buf, p->queue, count * sizeof *p->queue);
	memmove(p->queue, p->queue + count, (p->queued -= count) * sizeof *p->queue);
	return count * sizeof *p->queue;
}

// Counts EV_FF events that play the uploaded effect; the node must be open for writing.
ssize_t write(int fd, const void *buf, size_t n) {
	struct pad *p = padfd(fd);
	if (!p) return LIBC(write)(fd, buf, n);
	if ((fdflags[fd] & O_ACCMODE) == O_RDONLY) { errno = EBADF; return -1; }
	const struct input_event *e = buf;
	for (size_t i = 0; i < n / sizeof *e; i++) if (e[i].type == EV_FF && e[i].code == p->effect && e[i].value > 0) p->plays++;
	return n;
}
