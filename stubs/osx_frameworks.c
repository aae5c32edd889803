/* Stand-in for macOS's CoreFoundation, IOKit (HID, registry, power assertions), ForceFeedback and OSServices: the calls the joystick back-end makes, on an IOKit registry that the host fills with the pads it describes. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

enum { T_STRING = 7, T_BOOLEAN = 21, T_NUMBER = 22, T_DICT = 18, T_ARRAY = 19, T_RUNLOOP = 43, T_MANAGER = 100, T_DEVICE, T_ELEMENT, T_QUEUE, T_VALUE, T_FFDEVICE };

typedef struct { int type, refs; } Obj;
typedef struct { Obj h; int len; uint16_t *chars; } String;
typedef struct { Obj h; long long value; int size; } Number;
typedef struct { Obj h; uint8_t value; } Boolean;
typedef struct { Obj h; int count, cap; void **items; } Array;
typedef struct { Obj h; Array *keys, *values; } Dict;
typedef struct Element { Obj h; struct Element *parent; Array *children; int type, page, usage, cookie, reportSize; long min, max; } Element;
typedef struct { int id, present, motors; char classes[128]; Dict *props; Array *elements; } Service;
typedef void (*ReportCallback)(void *context, int result, void *sender, int type, uint32_t id, uint8_t *report, long length);
typedef struct { Obj h; Service *service; ReportCallback report; uint8_t *buffer; long length; void *context; } Device;
typedef struct { Obj h; Device *device; Array *elements, *values; int head, started; void (*callback)(void *, int, void *); void *context; } Queue;
typedef struct { Obj h; Element *element; long value; } Value;
typedef void (*DeviceCallback)(void *context, int result, void *sender, void *device);
typedef struct { Obj h; Array *matching; DeviceCallback matched, removed; void *matchedContext, *removedContext; int open; } Manager;
typedef struct { long location, length; } CFRange;
typedef struct { uint32_t size, command; uint8_t *in; uint32_t inLength; void *out; uint32_t outLength; } Escape;

static Service services[32];
static int serviceCount, iterators[64][33], iteratorCount, activityCount, assertionCount, escapeCount;
static Manager *managers[16];
static int managerCount;
static Queue *queues[64];
static int queueCount;
static int escapes[256][3];
static Device *devices[64];
static int deviceCount, outputCount;
static uint8_t outputs[64][32];
static Obj runLoop = { T_RUNLOOP, 1 };

const char kCFTypeArrayCallBacks[40], kCFTypeDictionaryKeyCallBacks[48], kCFTypeDictionaryValueCallBacks[40];
void *kCFRunLoopDefaultMode;

static void *create(int type, size_t size) { Obj *o = calloc(1, size); o->type = type; o->refs = 1; return o; }
void *CFRetain(void *cf) { if (cf) ((Obj *)cf)->refs++; return cf; }
void CFRelease(void *cf) { ((Obj *)cf)->refs--; }
long CFGetTypeID(void *cf) { return ((Obj *)cf)->type; }

/* strings */
void *CFStringCreateWithCharacters(void *allocator, const uint16_t *chars, long length) {
    String *s = create(T_STRING, sizeof(String));
    s->len = (int)length;
    s->chars = malloc(length * 2 + 2);
    memcpy(s->chars, chars, length * 2);
    return s;
}
long CFStringGetTypeID(void) { return T_STRING; }
long CFStringGetLength(String *s) { return s->len; }
void CFStringGetCharacters(String *s, CFRange range, uint16_t *buffer) { memcpy(buffer, s->chars + range.location, range.length * 2); }
static String *string(const char *text) {
    uint16_t chars[256];
    int n = 0;
    for (; text[n] && n < 256; n++) chars[n] = (uint8_t)text[n];
    return CFStringCreateWithCharacters(0, chars, n);
}
static int equals(void *a, void *b) {
    if (a == b) return 1;
    String *x = a, *y = b;
    return x->h.type == T_STRING && y->h.type == T_STRING && x->len == y->len && !memcmp(x->chars, y->chars, x->len * 2);
}
static int is(void *s, const char *text) { String *t = string(text); return equals(s, t); }

/* numbers */
static int numberSize(int type) { return type == 1 || type == 7 ? 1 : type == 2 || type == 8 ? 2 : type == 4 || type == 10 || type == 11 || type == 14 ? 8 : 4; }
static Number *number(long long value, int size) { Number *n = create(T_NUMBER, sizeof(Number)); n->value = value; n->size = size; return n; }
void *CFNumberCreate(void *allocator, int type, const void *value) {
    int size = numberSize(type);
    return number(size == 1 ? *(int8_t *)value : size == 2 ? *(int16_t *)value : size == 4 ? *(int32_t *)value : *(int64_t *)value, size);
}
long CFNumberGetTypeID(void) { return T_NUMBER; }
long CFNumberGetByteSize(Number *n) { return n->size; }
int CFNumberGetValue(Number *n, int type, void *value) {
    int size = numberSize(type);
    if (size == 1) *(int8_t *)value = (int8_t)n->value; else if (size == 2) *(int16_t *)value = (int16_t)n->value;
    else if (size == 4) *(int32_t *)value = (int32_t)n->value; else *(int64_t *)value = n->value;
    return 1;
}

/* booleans */
static Boolean falseObject = { { T_BOOLEAN, 1 }, 0 }, trueObject = { { T_BOOLEAN, 1 }, 1 };
void *kCFBooleanFalse = &falseObject, *kCFBooleanTrue = &trueObject;
long CFBooleanGetTypeID(void) { return T_BOOLEAN; }
uint8_t CFBooleanGetValue(Boolean *b) { return b->value; }

/* arrays and dictionaries */
void *CFArrayCreateMutable(void *allocator, long capacity, const void *callbacks) { return create(T_ARRAY, sizeof(Array)); }
void CFArrayAppendValue(Array *a, void *value) {
    if (a->count == a->cap) a->items = realloc(a->items, (a->cap = a->cap * 2 + 8) * sizeof(void *));
    a->items[a->count++] = CFRetain(value);
}
long CFArrayGetTypeID(void) { return T_ARRAY; }
long CFArrayGetCount(Array *a) { return a->count; }
void *CFArrayGetValueAtIndex(Array *a, long index) { return a->items[index]; }
void *CFDictionaryCreateMutable(void *allocator, long capacity, const void *keyCallbacks, const void *valueCallbacks) {
    Dict *d = create(T_DICT, sizeof(Dict));
    d->keys = CFArrayCreateMutable(0, 0, 0);
    d->values = CFArrayCreateMutable(0, 0, 0);
    return d;
}
static void *get(Dict *d, void *key) {
    for (int i = 0; i < d->keys->count; i++) if (equals(d->keys->items[i], key)) return d->values->items[i];
    return 0;
}
void *CFDictionaryGetValue(Dict *d, void *key) { return get(d, key); }
/* Fills the caller's arrays, each of one entry per key; either may be null. */
void CFDictionaryGetKeysAndValues(Dict *d, void **keys, void **values) {
    if (keys) memcpy(keys, d->keys->items, d->keys->count * sizeof(void *));
    if (values) memcpy(values, d->values->items, d->values->count * sizeof(void *));
}
void CFDictionarySetValue(Dict *d, void *key, void *value) {
    for (int i = 0; i < d->keys->count; i++) if (equals(d->keys->items[i], key)) { d->values->items[i] = CFRetain(value); return; }
    CFArrayAppendValue(d->keys, key);
    CFArrayAppendValue(d->values, value);
}
static void *property(Service *s, const char *key) { return get(s->props, string(key)); }

/* run loops */
void *CFRunLoopGetCurrent(void) { return &runLoop; }
__attribute__((constructor)) static void init(void) { kCFRunLoopDefaultMode = string("kCFRunLoopDefaultMode"); }

/* the IOKit registry */
static Service *service(uint32_t id) { return id >= 0x100 && id < 0x100u + serviceCount ? &services[id - 0x100] : 0; }
int IOObjectConformsTo(uint32_t id, const char *className) { Service *s = service(id); return s && (!strcmp(className, "IOHIDDevice") || strstr(s->classes, className)); }
int IOObjectRetain(uint32_t id) { return 0; }
int IOObjectRelease(uint32_t id) { return 0; }
void *IOServiceMatching(const char *className) {
    Dict *d = CFDictionaryCreateMutable(0, 0, 0, 0);
    CFDictionarySetValue(d, string("IOProviderClass"), string(className));
    return d;
}
/* A service matches a dictionary when it is of the provider class and has every other value, the device usage read as the primary one. */
static int matches(Dict *d, Service *s) {
    for (int i = 0; i < d->keys->count; i++) {
        void *key = d->keys->items[i], *value = d->values->items[i];
        if (is(key, "IOProviderClass")) {
            char name[64] = { 0 };
            for (int c = 0; c < ((String *)value)->len && c < 63; c++) name[c] = (char)((String *)value)->chars[c];
            if (!IOObjectConformsTo(s->id, name)) return 0;
            continue;
        }
        Number *n = is(key, "DeviceUsagePage") ? property(s, "PrimaryUsagePage") : is(key, "DeviceUsage") ? property(s, "PrimaryUsage") : get(s->props, key);
        if (!n || n->value != ((Number *)value)->value) return 0;
    }
    return 1;
}
int IOServiceGetMatchingServices(uint32_t port, Dict *matching, uint32_t *iterator) {
    int *it = iterators[iteratorCount % 64];
    it[0] = 0;
    for (int i = 0; i < serviceCount; i++) if (services[i].present && matches(matching, &services[i])) it[++it[0]] = services[i].id;
    *iterator = 0x10000 + iteratorCount++ % 64;
    return 0;
}
uint32_t IOIteratorNext(uint32_t iterator) {
    int *it = iterators[iterator - 0x10000];
    return it[0] > 0 ? (uint32_t)it[it[0]--] : 0;
}

/* HID devices and elements */
void *IOHIDDeviceCreate(void *allocator, uint32_t id) {
    Service *s = service(id);
    if (!s || !s->present) return 0;
    Device *d = create(T_DEVICE, sizeof(Device));
    d->service = s;
    return devices[deviceCount++ % 64] = d;
}
long IOHIDDeviceGetTypeID(void) { return T_DEVICE; }
int IOHIDDeviceOpen(Device *d, uint32_t options) { return 0; }
int IOHIDDeviceClose(Device *d, uint32_t options) { return 0; }
void *IOHIDDeviceGetProperty(Device *d, void *key) { return get(d->service->props, key); }
int IOHIDDeviceSetProperty(Device *d, void *key, void *value) { CFDictionarySetValue(d->service->props, key, value); return 1; }
void *IOHIDDeviceCopyMatchingElements(Device *d, void *matching, uint32_t options) {
    Array *a = CFArrayCreateMutable(0, 0, 0);
    for (int i = 0; i < d->service->elements->count; i++) CFArrayAppendValue(a, d->service->elements->items[i]);
    return a;
}
void IOHIDDeviceRegisterInputReportCallback(Device *d, uint8_t *report, long length, ReportCallback callback, void *context) { d->buffer = report; d->length = length; d->report = callback; d->context = context; }
void IOHIDDeviceScheduleWithRunLoop(Device *d, void *runLoop, void *mode) { }
void IOHIDDeviceUnscheduleFromRunLoop(Device *d, void *runLoop, void *mode) { }
int IOHIDDeviceSetReport(Device *d, int type, long id, const uint8_t *report, long length) {
    uint8_t *record = outputs[outputCount++ % 64];
    record[0] = (uint8_t)type;
    record[1] = (uint8_t)id;
    memcpy(record + 2, report, length < 30 ? length : 30);
    return 0;
}
long IOHIDElementGetTypeID(void) { return T_ELEMENT; }
void *IOHIDElementGetParent(Element *e) { return e->parent; }
void *IOHIDElementGetChildren(Element *e) { return e->children; }
uint32_t IOHIDElementGetUsagePage(Element *e) { return e->page; }
uint32_t IOHIDElementGetUsage(Element *e) { return e->usage; }
uint32_t IOHIDElementGetCookie(Element *e) { return e->cookie; }
int IOHIDElementGetType(Element *e) { return e->type; }
void *IOHIDElementGetName(Element *e) { return 0; }
int IOHIDElementHasNullState(Element *e) { return 0; }
int IOHIDElementHasPreferredState(Element *e) { return 0; }
int IOHIDElementIsArray(Element *e) { return 0; }
int IOHIDElementIsRelative(Element *e) { return 0; }
int IOHIDElementIsWrapping(Element *e) { return 0; }
uint32_t IOHIDElementGetReportSize(Element *e) { return e->reportSize; }
long IOHIDElementGetLogicalMin(Element *e) { return e->min; }
long IOHIDElementGetLogicalMax(Element *e) { return e->max; }

/* value queues */
void *IOHIDQueueCreate(void *allocator, Device *d, long depth, uint32_t options) {
    Queue *q = create(T_QUEUE, sizeof(Queue));
    q->device = d;
    q->elements = CFArrayCreateMutable(0, 0, 0);
    q->values = CFArrayCreateMutable(0, 0, 0);
    return queues[queueCount++ % 64] = q;
}
void IOHIDQueueAddElement(Queue *q, void *element) { CFArrayAppendValue(q->elements, element); }
void IOHIDQueueRegisterValueAvailableCallback(Queue *q, void (*callback)(void *, int, void *), void *context) { q->callback = callback; q->context = context; }
void IOHIDQueueScheduleWithRunLoop(Queue *q, void *runLoop, void *mode) { }
void IOHIDQueueUnscheduleFromRunLoop(Queue *q, void *runLoop, void *mode) { }
void IOHIDQueueStart(Queue *q) { q->started = 1; }
void IOHIDQueueStop(Queue *q) { q->started = 0; }
void *IOHIDQueueCopyNextValueWithTimeout(Queue *q, double timeout) { return q->head < q->values->count ? q->values->items[q->head++] : 0; }
void *IOHIDValueGetElement(Value *v) { return v->element; }
long IOHIDValueGetIntegerValue(Value *v) { return v->value; }

/* the HID manager */
void *IOHIDManagerCreate(void *allocator, uint32_t options) { return managers[managerCount++ % 16] = create(T_MANAGER, sizeof(Manager)); }
void IOHIDManagerSetDeviceMatchingMultiple(Manager *m, void *matching) { m->matching = CFRetain(matching); }
void IOHIDManagerRegisterDeviceMatchingCallback(Manager *m, DeviceCallback callback, void *context) { m->matched = callback; m->matchedContext = context; }
void IOHIDManagerRegisterDeviceRemovalCallback(Manager *m, DeviceCallback callback, void *context) { m->removed = callback; m->removedContext = context; }
void IOHIDManagerScheduleWithRunLoop(Manager *m, void *runLoop, void *mode) { }
void IOHIDManagerUnscheduleFromRunLoop(Manager *m, void *runLoop, void *mode) { }
int IOHIDManagerClose(Manager *m, uint32_t options) { m->open = 0; return 0; }
/* Calls the manager's matching or removal callback when it is open and matches the pad, as the run loop would. */
static void announce(Manager *m, Service *s, int attached) {
    DeviceCallback callback = attached ? m->matched : m->removed;
    int match = !m->matching;
    for (int j = 0; m->matching && j < m->matching->count; j++) match |= matches(m->matching->items[j], s);
    if (m->open && callback && match) callback(attached ? m->matchedContext : m->removedContext, 0, m, 0);
}
static void notify(Service *s, int attached) { for (int i = 0; i < managerCount && i < 16; i++) announce(managers[i], s, attached); }
/* An opened manager is told of the pads already present, as the run loop would. */
int IOHIDManagerOpen(Manager *m, uint32_t options) { m->open = 1; for (int i = 0; i < serviceCount; i++) if (services[i].present) announce(m, &services[i], 1); return 0; }

/* force feedback */
int FFIsForceFeedback(uint32_t id) { Service *s = service(id); return s && s->motors ? 0 : (int)0x80000002; }
int FFCreateDevice(uint32_t id, void **device) { Device *d = create(T_FFDEVICE, sizeof(Device)); d->service = service(id); *device = d; return 0; }
int FFReleaseDevice(Device *d) { return 0; }
int FFDeviceGetForceFeedbackCapabilities(Device *d, uint32_t *capabilities) { memset(capabilities, 0, 72); capabilities[4] = d->service->motors; return 0; }
int FFDeviceEscape(Device *d, Escape *e) {
    int *record = escapes[escapeCount % 256];
    record[0] = e->command;
    record[1] = e->inLength > 0 ? e->in[0] : -1;
    record[2] = e->inLength > 1 ? e->in[1] : -1;
    __atomic_add_fetch(&escapeCount, 1, __ATOMIC_SEQ_CST);
    return 0;
}

/* power management and system activity */
long IOPMAssertionCreateWithDescription(void *type, void *name, void *details, void *reason, void *bundle, double timeout, void *action, uint32_t *id) { *id = ++assertionCount; return 0; }
long IOPMAssertionRelease(uint32_t id) { return 0; }
short UpdateSystemActivity(uint8_t activity) { activityCount++; return 0; }

/* The host's side: describe, plug and unplug pads, move their elements, read what the back-end sent. */
void osx_reset(void) { serviceCount = managerCount = queueCount = escapeCount = activityCount = assertionCount = deviceCount = outputCount = 0; }
/* elements: 7 ints each (parent index or -1, type, usage page, usage, logical min, max, report size); cookies count from 1. */
int osx_add_pad(const char *product, const char *manufacturer, const char *serial, const char *transport, int vendorId, int productId,
        int version, int location, int usagePage, int usage, const char *classes, int motors, const int *elements, int count) {
    Service *s = &services[serviceCount];
    memset(s, 0, sizeof(Service));
    s->id = 0x100 + serviceCount++;
    s->present = 1;
    s->motors = motors;
    strncpy(s->classes, classes, 127);
    s->props = CFDictionaryCreateMutable(0, 0, 0, 0);
    const char *texts[] = { "Product", product, "Manufacturer", manufacturer, "SerialNumber", serial, "Transport", transport };
    for (int i = 0; i < 8; i += 2) CFDictionarySetValue(s->props, string(texts[i]), string(texts[i + 1]));
    const char *keys[] = { "VendorID", "ProductID", "VersionNumber", "LocationID", "PrimaryUsagePage", "PrimaryUsage" };
    int values[] = { vendorId, productId, version, location, usagePage, usage };
    for (int i = 0; i < 6; i++) CFDictionarySetValue(s->props, string(keys[i]), number(values[i], 4));
    s->elements = CFArrayCreateMutable(0, 0, 0);
    for (int i = 0; i < count; i++) {
        const int *d = elements + i * 7;
        Element *e = create(T_ELEMENT, sizeof(Element));
        e->children = CFArrayCreateMutable(0, 0, 0);
        e->parent = d[0] >= 0 ? s->elements->items[d[0]] : 0;
        if (e->parent) CFArrayAppendValue(e->parent->children, e);
        e->type = d[1]; e->page = d[2]; e->usage = d[3]; e->min = d[4]; e->max = d[5]; e->reportSize = d[6]; e->cookie = i + 1;
        CFArrayAppendValue(s->elements, e);
    }
    notify(s, 1);
    return s->id;
}
void osx_remove_pad(int id) { Service *s = service(id); s->present = 0; notify(s, 0); }
/* A new value of the pad's element with this cookie reaches every started queue that holds the element. */
void osx_input(int id, int cookie, long value) {
    for (int i = 0; i < queueCount && i < 64; i++) {
        Queue *q = queues[i];
        if (!q->started || q->device->service != service(id)) continue;
        for (int j = 0; j < q->elements->count; j++) {
            Element *e = q->elements->items[j];
            if (e->cookie != cookie) continue;
            Value *v = create(T_VALUE, sizeof(Value));
            v->element = e;
            v->value = value;
            CFArrayAppendValue(q->values, v);
            CFRelease(v);
            if (q->callback) q->callback(q->context, 0, q);
        }
    }
}
/* A report of this type (0 input) from the pad reaches every device of it with a report callback; its first byte is the id. */
void osx_report(int id, int type, const uint8_t *report, int length) {
    for (int i = 0; i < deviceCount && i < 64; i++) {
        Device *d = devices[i];
        if (d->service != service(id) || !d->report) continue;
        long n = length < d->length ? length : d->length;
        memcpy(d->buffer, report, n);
        d->report(d->context, 0, d, type, report[0], d->buffer, n);
    }
}
/* The index-th output report sent: type, id, up to 30 bytes; returns how many were sent. */
int osx_output(int index, uint8_t *record) {
    if (index < outputCount) memcpy(record, outputs[index % 64], 32);
    return outputCount;
}
/* The index-th escape sent: command, first and second input byte (-1 when not sent); returns how many were sent. */
int osx_escape(int index, int *record) {
    int count = __atomic_load_n(&escapeCount, __ATOMIC_SEQ_CST);
    if (index < count) memcpy(record, escapes[index % 256], sizeof(int) * 3);
    return count;
}
int osx_activity(void) { return activityCount; }
/* How many of the HID devices created since the reset are not yet released. */
int osx_devices(void) { int n = 0; for (int i = 0; i < deviceCount && i < 64; i++) n += devices[i]->h.refs > 0; return n; }
