/*
 * GatewayUSB.c - a stand-in for GatewayUSB.dll, the native driver library of the
 * UC-PROG-IR-USB infrared programming adapter.
 *
 * It plays one or more USB adapters, each with one UC-PROG-IR device in front of its
 * infrared (IrDA) link. The adapters, the presence of the device and the device's
 * parameter table come from a text file: $UCPROGIR_DEVICE_FILE if set and non-empty,
 * else device.txt beside this library (see device.txt for the format).
 *
 * Build: gcc -shared -fPIC -O2 -Wall -o libGatewayUSB.so GatewayUSB.c -ldl -lpthread
 * All exported functions are serialised by one mutex around all state.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define EXPORT __attribute__((visibility("default")))

#define ERR_NONE                  0x00
#define ERR_HANDLE_INVALID        0x04
#define ERR_BUFFER_TOO_SMALL      0x05
#define ERR_MESSAGE_TOO_LONG      0x06
#define ERR_CMD_IDX_INVALID       0x0A
#define ERR_GATEWAY_NOT_FOUND     0x10
#define ERR_GATEWAY_IN_USE        0x11
#define ERR_GATEWAY_NOT_OPEN      0x12
#define ERR_GATEWAY_MESSAGE_CRC   0x15
#define ERR_IRDA_PENDING          0x20
#define ERR_IRDA_SENSOR_PLATFORM  0x22
#define ERR_IRDA_SENSOR_NOT_FOUND 0x24
#define ERR_IRDA_ALREADY_CLOSED   0x26

#define OPENMODE_IN_GET_FIRST     0x01
#define OPENMODE_IN_GET_NEXT      0x02
#define OPENMODE_IN_BY_NAME       0x03
#define OPENMODE_OUT_PLATFORM     0x20

#define MAX_ADAPTERS     16
#define MAX_NAME         64     /* including the NUL */
#define MAX_PARAMS       64
#define ID_COUNT         6      /* identity strings 0 (USB VID) to 5 (device version) */
#define MAX_VALUE        250    /* IRDA_MAX_PAYLOAD */
#define MAX_FRAME        (MAX_VALUE + 4)
#define HANDLE_BASE      0x100

#define CMD_WRITE_BIT    0x80
#define CMD_ERROR_BIT    0x08
#define DEV_ERR_NO_INDEX 0x0105 /* index not in the table */
#define DEV_ERR_READONLY 0x0106 /* index in the table but not writable */

typedef struct
{
    uint16_t index;
    uint8_t length;
    uint8_t value[MAX_VALUE];
    int writable;
} Param;

typedef struct
{
    Param items[MAX_PARAMS];
    int count;
} ParamTable;

/* What the configuration file says. */
typedef struct
{
    char adapterNames[MAX_ADAPTERS][MAX_NAME];
    int adapterCount;
    int sensorPresent;
    ParamTable params;
    uint16_t silentIndexes[MAX_PARAMS];
    int silentCount;
    char ids[ID_COUNT][MAX_NAME];
} DeviceConfig;

/* One played adapter and the device in front of it; the handle is HANDLE_BASE + slot. */
typedef struct
{
    char name[MAX_NAME];
    int isOpen;
    int linkOpen;
    ParamTable memory;
    uint8_t reply[MAX_FRAME];
    int replyLength;            /* 0 = no answer waiting */
} AdapterState;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static DeviceConfig g_config;
static AdapterState g_adapters[MAX_ADAPTERS];
static int g_enumNext;

/* ---------- configuration file ---------- */

static void get_config_path(char *path, size_t size)
{
    const char *env = getenv("UCPROGIR_DEVICE_FILE");
    Dl_info info;

    if (env != NULL && env[0] != '\0')
    {
        snprintf(path, size, "%s", env);
        return;
    }
    snprintf(path, size, "device.txt");
    if (dladdr((void *)get_config_path, &info) != 0 && info.dli_fname != NULL)
    {
        const char *slash = strrchr(info.dli_fname, '/');
        if (slash != NULL)
        {
            snprintf(path, size, "%.*s/device.txt", (int)(slash - info.dli_fname), info.dli_fname);
        }
    }
}

static int parse_hex(const char *text, unsigned long max, unsigned long *value)
{
    char *end = NULL;

    *value = strtoul(text, &end, 16);
    return end != text && *end == '\0' && *value <= max;
}

static Param *find_param(ParamTable *table, uint16_t index)
{
    for (int i = 0; i < table->count; i++)
    {
        if (table->items[i].index == index)
        {
            return &table->items[i];
        }
    }
    return NULL;
}

/* "param INDEX BYTE... [rw]": a malformed line is ignored. */
static void parse_param_line(char **save)
{
    Param param;
    unsigned long number;
    char *token = strtok_r(NULL, " \t\r\n", save);

    memset(&param, 0, sizeof(param));
    if (token == NULL || !parse_hex(token, 0x3FF, &number))
    {
        return;
    }
    param.index = (uint16_t)number;
    while ((token = strtok_r(NULL, " \t\r\n", save)) != NULL)
    {
        if (strcasecmp(token, "rw") == 0)
        {
            param.writable = 1;
        }
        else if (param.length < MAX_VALUE && parse_hex(token, 0xFF, &number))
        {
            param.value[param.length++] = (uint8_t)number;
        }
        else
        {
            return;
        }
    }
    Param *existing = find_param(&g_config.params, param.index);
    if (existing != NULL)
    {
        *existing = param;
    }
    else if (g_config.params.count < MAX_PARAMS)
    {
        g_config.params.items[g_config.params.count++] = param;
    }
}

static void parse_config_line(char *line)
{
    char *save = NULL;
    char *comment = strchr(line, '#');
    char *keyword;
    char *value;
    unsigned long number;

    if (comment != NULL)
    {
        *comment = '\0';
    }
    keyword = strtok_r(line, " \t\r\n", &save);
    if (keyword == NULL)
    {
        return;
    }
    if (strcasecmp(keyword, "param") == 0)
    {
        parse_param_line(&save);
        return;
    }
    value = strtok_r(NULL, " \t\r\n", &save);
    if (value == NULL)
    {
        return;
    }
    if (strcasecmp(keyword, "adapter") == 0 && g_config.adapterCount < MAX_ADAPTERS)
    {
        snprintf(g_config.adapterNames[g_config.adapterCount++], MAX_NAME, "%s", value);
    }
    else if (strcasecmp(keyword, "sensor") == 0)
    {
        g_config.sensorPresent = strcasecmp(value, "no") != 0;
    }
    else if (strcasecmp(keyword, "silent") == 0 && g_config.silentCount < MAX_PARAMS
             && parse_hex(value, 0x3FF, &number))
    {
        g_config.silentIndexes[g_config.silentCount++] = (uint16_t)number;
    }
    else if (strcasecmp(keyword, "id") == 0 && parse_hex(value, ID_COUNT - 1, &number)
             && (value = strtok_r(NULL, " \t\r\n", &save)) != NULL)
    {
        snprintf(g_config.ids[number], MAX_NAME, "%s", value);
    }
}

/* Reads the file anew; adapter slots that are not open take their name from it. */
static void load_config(void)
{
    char path[4096];
    char line[1024];
    FILE *file;

    memset(&g_config, 0, sizeof(g_config));
    g_config.sensorPresent = 1;
    get_config_path(path, sizeof(path));
    file = fopen(path, "r");
    if (file != NULL)
    {
        while (fgets(line, sizeof(line), file) != NULL)
        {
            parse_config_line(line);
        }
        fclose(file);
    }
    for (int i = 0; i < g_config.adapterCount; i++)
    {
        AdapterState *adapter = &g_adapters[i];
        if (!adapter->isOpen && strcmp(adapter->name, g_config.adapterNames[i]) != 0)
        {
            snprintf(adapter->name, MAX_NAME, "%s", g_config.adapterNames[i]);
            adapter->memory = g_config.params;
        }
    }
}

/* ---------- adapters ---------- */

static AdapterState *find_open_adapter(uint32_t handle)
{
    if (handle < HANDLE_BASE || handle >= HANDLE_BASE + MAX_ADAPTERS)
    {
        return NULL;
    }
    AdapterState *adapter = &g_adapters[handle - HANDLE_BASE];
    return adapter->isOpen ? adapter : NULL;
}

static uint32_t open_adapter(int slot, uint32_t *handle, uint8_t *openMode)
{
    *openMode = OPENMODE_OUT_PLATFORM;
    if (g_adapters[slot].isOpen)
    {
        return ERR_GATEWAY_IN_USE;
    }
    g_adapters[slot].isOpen = 1;
    g_adapters[slot].linkOpen = 0;
    g_adapters[slot].replyLength = 0;
    *handle = HANDLE_BASE + (uint32_t)slot;
    return ERR_NONE;
}

static uint32_t open_next_enumerated(uint32_t *handle, uint8_t winPdoSize, uint8_t *winPdo,
                                     uint8_t *openMode)
{
    if (g_enumNext >= g_config.adapterCount)
    {
        return ERR_GATEWAY_NOT_FOUND;
    }
    int slot = g_enumNext++;
    if (winPdo != NULL && winPdoSize > 0)
    {
        snprintf((char *)winPdo, winPdoSize, "%s", g_config.adapterNames[slot]);
    }
    return open_adapter(slot, handle, openMode);
}

static uint32_t open_by_name(uint32_t *handle, uint8_t winPdoSize, const uint8_t *winPdo,
                             uint8_t *openMode)
{
    char name[256] = "";

    if (winPdo != NULL)
    {
        memcpy(name, winPdo, winPdoSize);
        name[winPdoSize] = '\0';
    }
    load_config();
    for (int slot = 0; slot < g_config.adapterCount; slot++)
    {
        if (strcmp(g_config.adapterNames[slot], name) == 0)
        {
            uint32_t result = open_adapter(slot, handle, openMode);
            if (result == ERR_NONE)
            {
                g_adapters[slot].memory = g_config.params;
            }
            return result;
        }
    }
    return ERR_GATEWAY_NOT_FOUND;
}

/* ---------- the device behind the IR link ---------- */

static uint8_t xor_of(const uint8_t *bytes, int length)
{
    uint8_t result = 0;
    for (int i = 0; i < length; i++)
    {
        result ^= bytes[i];
    }
    return result;
}

static int is_silent(uint16_t index)
{
    for (int i = 0; i < g_config.silentCount; i++)
    {
        if (g_config.silentIndexes[i] == index)
        {
            return 1;
        }
    }
    return 0;
}

/* Puts the answer [cmd, idx, n, data..., xor] in the reply slot. */
static void set_reply(AdapterState *adapter, uint8_t cmd, uint8_t indexLow, const uint8_t *data,
                      uint8_t length)
{
    adapter->reply[0] = cmd;
    adapter->reply[1] = indexLow;
    adapter->reply[2] = length;
    memcpy(adapter->reply + 3, data, length);
    adapter->reply[3 + length] = xor_of(adapter->reply, 3 + length);
    adapter->replyLength = 4 + length;
}

/* Handles a checked request frame [cmd, idx, n, data..., xor]; a new request replaces any old answer. */
static void process_request(AdapterState *adapter, const uint8_t *frame)
{
    uint8_t cmd = frame[0];
    uint16_t index = (uint16_t)(((cmd & 0x03) << 8) | frame[1]);
    int isWrite = (cmd & CMD_WRITE_BIT) != 0;
    Param *param = find_param(&adapter->memory, index);

    adapter->replyLength = 0;
    if (is_silent(index))
    {
        return;
    }
    if (param == NULL || (isWrite && !param->writable))
    {
        uint16_t code = param == NULL ? DEV_ERR_NO_INDEX : DEV_ERR_READONLY;
        uint8_t codeBytes[2] = { (uint8_t)(code & 0xFF), (uint8_t)(code >> 8) };
        set_reply(adapter, cmd | CMD_ERROR_BIT, frame[1], codeBytes, 2);
    }
    else if (isWrite)
    {
        param->length = frame[2];
        memcpy(param->value, frame + 3, param->length);
        set_reply(adapter, cmd, frame[1], param->value, 0);
    }
    else
    {
        set_reply(adapter, cmd, frame[1], param->value, param->length);
    }
}

/* ---------- exported functions ---------- */

EXPORT uint32_t GatewayOpen(uint32_t *Handle, uint8_t WinPDOSize, uint8_t *WinPDO, uint8_t *OpenMode)
{
    uint32_t result = ERR_GATEWAY_NOT_FOUND;

    if (Handle == NULL || OpenMode == NULL)
    {
        return ERR_HANDLE_INVALID;
    }
    pthread_mutex_lock(&g_lock);
    *Handle = 0;
    switch (*OpenMode)
    {
    case OPENMODE_IN_GET_FIRST:
        load_config();
        g_enumNext = 0;
        result = open_next_enumerated(Handle, WinPDOSize, WinPDO, OpenMode);
        break;
    case OPENMODE_IN_GET_NEXT:
        result = open_next_enumerated(Handle, WinPDOSize, WinPDO, OpenMode);
        break;
    case OPENMODE_IN_BY_NAME:
        result = open_by_name(Handle, WinPDOSize, WinPDO, OpenMode);
        break;
    default:
        break;
    }
    pthread_mutex_unlock(&g_lock);
    return result;
}

EXPORT uint32_t GatewayClose(uint32_t Handle)
{
    uint32_t result = ERR_HANDLE_INVALID;

    pthread_mutex_lock(&g_lock);
    AdapterState *adapter = find_open_adapter(Handle);
    if (adapter != NULL)
    {
        adapter->isOpen = 0;
        adapter->linkOpen = 0;
        adapter->replyLength = 0;
        result = ERR_NONE;
    }
    pthread_mutex_unlock(&g_lock);
    return result;
}

/* Copies identity string Index with its NUL; BufferSize gives the room and returns the length. */
EXPORT uint32_t GatewayReadID(uint32_t Handle, uint8_t Index, uint8_t *BufferSize, uint8_t *Buffer)
{
    uint32_t result = ERR_HANDLE_INVALID;

    pthread_mutex_lock(&g_lock);
    AdapterState *adapter = find_open_adapter(Handle);
    if (adapter != NULL && Index >= ID_COUNT)
    {
        result = ERR_CMD_IDX_INVALID;
    }
    else if (adapter != NULL)
    {
        size_t length = strlen(g_config.ids[Index]) + 1;
        result = length > *BufferSize ? ERR_BUFFER_TOO_SMALL : ERR_NONE;
        if (result == ERR_NONE)
        {
            memcpy(Buffer, g_config.ids[Index], length);
        }
        *BufferSize = (uint8_t)length;
    }
    pthread_mutex_unlock(&g_lock);
    return result;
}

EXPORT uint32_t IrDAOpen(uint32_t Handle)
{
    uint32_t result = ERR_GATEWAY_NOT_OPEN;

    pthread_mutex_lock(&g_lock);
    AdapterState *adapter = find_open_adapter(Handle);
    if (adapter != NULL)
    {
        adapter->linkOpen = g_config.sensorPresent;
        adapter->replyLength = 0;
        result = adapter->linkOpen ? ERR_IRDA_SENSOR_PLATFORM : ERR_IRDA_SENSOR_NOT_FOUND;
    }
    pthread_mutex_unlock(&g_lock);
    return result;
}

EXPORT uint32_t IrDAClose(uint32_t Handle)
{
    uint32_t result = ERR_GATEWAY_NOT_OPEN;

    pthread_mutex_lock(&g_lock);
    AdapterState *adapter = find_open_adapter(Handle);
    if (adapter != NULL)
    {
        result = adapter->linkOpen ? ERR_NONE : ERR_IRDA_ALREADY_CLOSED;
        adapter->linkOpen = 0;
        adapter->replyLength = 0;
    }
    pthread_mutex_unlock(&g_lock);
    return result;
}

EXPORT uint32_t IrDASendData(uint32_t Handle, uint8_t *Buffer, uint8_t Length)
{
    uint32_t result = ERR_GATEWAY_NOT_OPEN;

    pthread_mutex_lock(&g_lock);
    AdapterState *adapter = find_open_adapter(Handle);
    if (adapter != NULL)
    {
        if (!adapter->linkOpen)
        {
            result = ERR_IRDA_ALREADY_CLOSED;
        }
        else if (Length > MAX_FRAME)
        {
            result = ERR_MESSAGE_TOO_LONG;
        }
        else if (Buffer == NULL || Length < 4 || Buffer[2] != Length - 4
                 || Buffer[Length - 1] != xor_of(Buffer, Length - 1))
        {
            result = ERR_GATEWAY_MESSAGE_CRC;
        }
        else
        {
            process_request(adapter, Buffer);
            result = ERR_NONE;
        }
    }
    pthread_mutex_unlock(&g_lock);
    return result;
}

EXPORT uint32_t IrDAReceiveData(uint32_t Handle, uint8_t *Length, uint8_t *Buffer)
{
    uint32_t result = ERR_GATEWAY_NOT_OPEN;

    pthread_mutex_lock(&g_lock);
    AdapterState *adapter = find_open_adapter(Handle);
    if (adapter != NULL)
    {
        if (!adapter->linkOpen)
        {
            result = ERR_IRDA_ALREADY_CLOSED;
        }
        else if (adapter->replyLength == 0)
        {
            result = ERR_IRDA_PENDING;
        }
        else if (Length == NULL || Buffer == NULL || *Length < adapter->replyLength)
        {
            result = ERR_BUFFER_TOO_SMALL;
        }
        else
        {
            memcpy(Buffer, adapter->reply, adapter->replyLength);
            *Length = (uint8_t)adapter->replyLength;
            adapter->replyLength = 0;
            result = ERR_NONE;
        }
    }
    pthread_mutex_unlock(&g_lock);
    return result;
}
