/*
 * Stand-in for the Windows HID stack and the logger, so that M300Config runs under Mono
 * on Linux. It is not part of the program: on Windows, hid.dll, setupapi.dll and kernel32.dll
 * talk to the real device.
 *
 * Built by build.sh into bin/libhid.so, with libsetupapi.so and libkernel32.so linked to it,
 * and found by Mono through LD_LIBRARY_PATH. It holds only the calls that MsUsbAPI declares.
 *
 * M300_STUB_DEVICE: the vid_xxxx&pid_xxxx of the plugged-in device (default vid_0483&pid_5710;
 * empty: no device). M300_STUB_MODEL: its model code, four hex digits (default 3001).
 *
 * CreateFile opens a pseudo-terminal pair: the program reads and writes the slave side through
 * a FileStream that Mono itself opened, and a thread plays the device on the master side.
 */
#include <mono/metadata/appdomain.h>
#include <mono/metadata/object.h>
#include <pthread.h>
#include <pty.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

void *mono_threads_enter_gc_unsafe_region(void **stackdata);
void mono_threads_exit_gc_unsafe_region(void *cookie, void **stackdata);

#define REPORT 65
#define PAYLOAD 61

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { int size; GUID guid; int flags; void *reserved; } DeviceInterfaceData;
typedef struct { int size; char path[256]; } DeviceInterfaceDetailData;
typedef struct { char path[256]; int count; } DeviceList;

static const char *device(void)
{
    const char *dev = getenv("M300_STUB_DEVICE");
    return dev ? dev : "vid_0483&pid_5710";
}

/* ---- hid.dll ---- */

void HidD_GetHidGuid(GUID *guid)
{
    static const GUID hid = { 0x4d1e55b2, 0xf16f, 0x11cf, { 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
    *guid = hid;
}

int HidD_GetPreparsedData(intptr_t handle, void **data)
{
    *data = malloc(1);
    return handle != -1;
}

int HidD_FreePreparsedData(void **data)
{
    free(*data);
    *data = NULL;
    return 1;
}

int HidP_GetCaps(void *data, uint16_t caps[32])
{
    memset(caps, 0, 64);
    caps[2] = REPORT; /* InputReportByteLength */
    caps[3] = REPORT; /* OutputReportByteLength */
    return 0x00110000; /* HIDP_STATUS_SUCCESS */
}

/* ---- setupapi.dll ---- */

void *SetupDiGetClassDevs(GUID *guid, const char *enumerator, void *parent, uint32_t flags)
{
    DeviceList *list = calloc(1, sizeof(DeviceList));
    if (*device()) {
        snprintf(list->path, sizeof list->path, "\\\\?\\hid#%s#stub#{4d1e55b2-f16f-11cf-88cb-001111000030}", device());
        list->count = 1;
    }
    return list;
}

int SetupDiEnumDeviceInterfaces(DeviceList *list, uint32_t info, GUID *guid, uint32_t index, DeviceInterfaceData *data)
{
    if ((int)index >= list->count)
        return 0;
    data->guid = *guid;
    data->flags = 1;
    return 1;
}

int SetupDiGetDeviceInterfaceDetail(DeviceList *list, DeviceInterfaceData *data, DeviceInterfaceDetailData *detail,
                                    uint32_t size, uint32_t *required, void *info)
{
    *required = sizeof(int) + strlen(list->path) + 1;
    if (detail == NULL || size < *required)
        return 0;
    strcpy(detail->path, list->path);
    return 1;
}

/* Like Windows, refuses a list that is not one or is destroyed already. */
int SetupDiDestroyDeviceInfoList(DeviceList *list)
{
    if (list == NULL || list->count < 0)
        return 0;
    list->count = -1;
    return 1;
}

/* ---- the device, on the master side of the pseudo-terminal ---- */

typedef struct {
    int fd;
    unsigned char serial[255];
    int serial_length;
    unsigned char number;
    int echo_expected;
    uint32_t handled;
} Device;

static void reply(Device *dev, const void *data, int length)
{
    const unsigned char *bytes = data;
    for (int sent = 0, sno = 1; sent < length; sent += PAYLOAD, sno++) {
        unsigned char report[REPORT] = { 0, sno, length >> 8, length & 0xff };
        int size = length - sent < PAYLOAD ? length - sent : PAYLOAD;
        memcpy(report + 4, bytes + sent, size);
        for (int done = 0; done < REPORT;) {
            ssize_t n = write(dev->fd, report + done, REPORT - done);
            if (n <= 0)
                return;
            done += n;
        }
    }
}

static void reply_text(Device *dev, const char *text)
{
    reply(dev, text, strlen(text));
}

static void ack(Device *dev)
{
    reply(dev, "\x06", 1);
}

static void model(unsigned char code[2])
{
    const char *hex = getenv("M300_STUB_MODEL");
    unsigned int value = 0x3001;
    if (hex)
        sscanf(hex, "%x", &value);
    code[0] = value >> 8;
    code[1] = value & 0xff;
}

static void handle(Device *dev, const unsigned char *cmd, int length)
{
    unsigned char out[4 + 255];
    int echo_expected = dev->echo_expected;
    dev->echo_expected = 0;
    dev->handled++;
#define IS(text) (length == (int)strlen(text) && memcmp(cmd, text, length) == 0)
    if (echo_expected && length == 1) {
        reply(dev, cmd[0] == dev->number ? "\x06" : "\x15", 1);
    } else if (IS("TYPE")) {
        out[0] = '%';
        model(out + 1);
        out[3] = '%';
        reply(dev, out, 4);
    } else if (IS("SER")) {
        dev->number++;
        dev->echo_expected = 1;
        reply(dev, &dev->number, 1);
    } else if (length >= 3 && memcmp(cmd, "SN=", 3) == 0) {
        dev->serial_length = length - 3 > 255 ? 255 : length - 3;
        memcpy(dev->serial, cmd + 3, dev->serial_length);
        ack(dev);
    } else if (IS("INFO")) {
        out[0] = 0;
        model(out + 1);
        out[3] = dev->serial_length;
        memcpy(out + 4, dev->serial, dev->serial_length);
        reply(dev, out, 4 + dev->serial_length);
    } else if (IS("DATA")) {
        for (int i = 0; i < 4; i++)
            out[i] = dev->handled >> (8 * i);
        reply(dev, out, 4);
    } else if (IS("TEST")) {
        reply_text(dev, "Enter test mode!");
    } else if (IS("KEY")) {
        reply_text(dev, "Please press key!");
        sleep(1);
        ack(dev);
    } else if (IS("LCD")) {
        ack(dev);
    } else if (IS("PROBE")) {
        reply_text(dev, "T=25.0C H=50.0%RH");
        ack(dev);
    } else if (IS("BAT")) {
        reply_text(dev, "BAT=3.60V");
        ack(dev);
    } else if (IS("MODEM")) {
        reply_text(dev, "CSQ=20");
        ack(dev);
    }
#undef IS
}

/* Joins the output reports (sequence number, big-endian total length, payload) into commands. */
static void *play(void *arg)
{
    Device *dev = arg;
    unsigned char report[REPORT], cmd[0x10000];
    int filled = 0, total = 0, joined = 0;
    ssize_t n;
    while ((n = read(dev->fd, report + filled, REPORT - filled)) > 0) {
        filled += n;
        if (filled < REPORT)
            continue;
        filled = 0;
        if (report[1] == 1) {
            total = report[2] << 8 | report[3];
            joined = 0;
        }
        int size = total - joined < PAYLOAD ? total - joined : PAYLOAD;
        memcpy(cmd + joined, report + 4, size);
        joined += size;
        if (joined == total && total > 0) {
            handle(dev, cmd, total);
            total = 0;
        }
    }
    close(dev->fd);
    free(dev);
    return NULL;
}

/* ---- kernel32.dll ---- */

/* Opens the slave side with Mono's own System.IO.File.Open, since Mono's FileStream takes only
   handles that Mono opened, and keeps that stream alive. */
static intptr_t mono_open(const char *path)
{
    void *stackdata;
    void *cookie = mono_threads_enter_gc_unsafe_region(&stackdata);
    MonoClass *file = mono_class_from_name(mono_get_corlib(), "System.IO", "File");
    MonoMethod *open = mono_class_get_method_from_name(file, "Open", 4);
    int mode = 3, access = 3, share = 3; /* FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite */
    void *args[] = { mono_string_new(mono_domain_get(), path), &mode, &access, &share };
    MonoObject *exc = NULL;
    MonoObject *stream = mono_runtime_invoke(open, NULL, args, &exc);
    intptr_t handle = -1;
    if (stream && !exc) {
        mono_gchandle_new(stream, 0);
        MonoMethod *get = mono_class_get_method_from_name(mono_object_get_class(stream), "get_Handle", 0);
        handle = *(intptr_t *)mono_object_unbox(mono_runtime_invoke(get, stream, NULL, NULL));
    }
    mono_threads_exit_gc_unsafe_region(cookie, &stackdata);
    return handle;
}

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, uint32_t security, uint32_t creation,
                    uint32_t attributes, uint32_t template_file)
{
    int master, slave;
    char path[256];
    struct termios raw;
    pthread_t thread;
    if (!*device() || strstr(name, device()) == NULL || openpty(&master, &slave, path, NULL, NULL) != 0)
        return -1;
    tcgetattr(slave, &raw);
    cfmakeraw(&raw);
    tcsetattr(slave, TCSANOW, &raw);
    Device *dev = calloc(1, sizeof(Device));
    dev->fd = master;
    pthread_create(&thread, NULL, play, dev);
    pthread_detach(thread);
    return mono_open(path);
}
