/*
 * Stand-in for the PCI-3009 board and its driver pci3009.dll: a plain simulated board.
 *
 * It is not the board's driver. It exports the functions that cl_PCI3009 imports, with the same
 * names and parameter widths, and answers each call from the state of a board held in memory,
 * the calls it got, the elapsed time (CLOCK_MONOTONIC) and the signals file.
 *
 * PCI3009_SIGNALS names a text file of inputs (one setting a line, '#' starts a comment), read
 * when the boards are counted or a board is opened. PCI3009_OUTPUTS names a file to which each
 * change of an output appends one line. See README.md.
 */
#define _GNU_SOURCE
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <time.h>

#define MAX_BOARDS 16

typedef void (*int_routine)(uint32_t handle, uint32_t source, uint32_t mask, uint32_t *values,
                            uint32_t calling_mode, uint32_t *shared_memory);

/* Inputs the boards see, from the signals file. */
static struct {
    int boards;
} sig;

struct board {
    int open;
    uint16_t ao[4];
};

static struct board boards[MAX_BOARDS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

#define BEGIN(h) struct board *b; pthread_mutex_lock(&lock); \
    if (!(b = get_board(h))) { pthread_mutex_unlock(&lock); return -1; }
#define END(rc) do { pthread_mutex_unlock(&lock); return (rc); } while (0)

static struct board *get_board(uint32_t handle)
{
    if (handle < 1 || handle > MAX_BOARDS || !boards[handle - 1].open)
        return NULL;
    return &boards[handle - 1];
}

static void load_signals(void)
{
    const char *path = getenv("PCI3009_SIGNALS");
    char line[256], key[32];
    FILE *f;

    sig.boards = 1;
    if (!path || !*path || !(f = fopen(path, "r")))
        return;
    while (fgets(line, sizeof line, f)) {
        char *hash = strchr(line, '#');
        double v[3] = { 0, 0, 0 };
        int n;
        if (hash)
            *hash = 0;
        n = sscanf(line, "%31s %lf %lf %lf", key, &v[0], &v[1], &v[2]);
        if (n < 2)
            continue;
        if (!strcmp(key, "boards") && v[0] >= 0 && v[0] <= MAX_BOARDS)
            sig.boards = (int)v[0];
    }
    fclose(f);
}

static void out_line(const char *fmt, ...)
{
    const char *path = getenv("PCI3009_OUTPUTS");
    va_list ap;
    FILE *f;

    if (!path || !*path || !(f = fopen(path, "a")))
        return;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    fclose(f);
}

/* ------------------------------------------------------------------ boards */

int _controlfp(int new_value, int mask)
{
    (void)new_value;
    (void)mask;
    return 0;
}

int i_PCI3009_GetDLLVersion(uint32_t *version)
{
    *version = 0x00010002;
    return 0;
}

int i_PCI3009_GetNumberOfBoards(uint8_t *number)
{
    pthread_mutex_lock(&lock);
    load_signals();
    *number = (uint8_t)sig.boards;
    END(0);
}

int i_PCI3009_GetBoardInformation(uint8_t index, uint32_t identifier_size, char *identifier,
                                  uint32_t *ui_number, uint32_t *device_number,
                                  uint32_t *bus_number, uint32_t *base0, uint32_t *base1,
                                  uint32_t *base2, uint32_t *base3, uint8_t *interrupt_line,
                                  uint32_t *module_configuration, uint32_t *revision)
{
    pthread_mutex_lock(&lock);
    load_signals();
    if (index >= sig.boards)
        END(-2);
    if (identifier && identifier_size > 0)
        snprintf(identifier, identifier_size, "PCI3009-%u", index);
    *ui_number = index;
    *device_number = 4 + index;
    *bus_number = 2;
    *base0 = 0xE000 + 0x100 * index;
    *base1 = 0xE040 + 0x100 * index;
    *base2 = 0xE080 + 0x100 * index;
    *base3 = 0xFB000000u + 0x10000u * index;
    *interrupt_line = (uint8_t)(10 + index);
    *module_configuration = 0x53433031; /* "SC" incremental counter, version "01" */
    *revision = 0x312E3030;             /* "1.00" */
    END(0);
}

static int open_board(int index, uint32_t *handle)
{
    memset(&boards[index], 0, sizeof boards[index]);
    boards[index].open = 1;
    *handle = (uint32_t)index + 1;
    return 0;
}

int i_PCI3009_OpenBoardViaIndex(uint8_t index, uint32_t *handle)
{
    pthread_mutex_lock(&lock);
    load_signals();
    if (index >= sig.boards)
        END(-2);
    END(open_board(index, handle));
}

int i_PCI3009_OpenBoardViaIdentifer(const char *identifier, uint32_t *handle)
{
    char name[32];
    int i;

    pthread_mutex_lock(&lock);
    load_signals();
    for (i = 0; identifier && i < sig.boards; i++) {
        snprintf(name, sizeof name, "PCI3009-%d", i);
        if (!strcmp(name, identifier))
            END(open_board(i, handle));
    }
    END(-2);
}

int i_PCI3009_GetDeviceDriverVersion(uint32_t handle, uint32_t *version)
{
    BEGIN(handle);
    *version = 0x00020001;
    END(0);
}

int i_PCI3009_CloseBoard(uint32_t handle)
{
    BEGIN(handle);
    memset(b, 0, sizeof *b);
    END(0);
}

/* ------------------------------------------------------------ analog outputs */

static void write_ao(struct board *b, uint8_t channel, uint16_t value)
{
    b->ao[channel] = value;
    out_line("ao %u %u %.2f", channel, value, value * 20.0 / 4095.0 - 10.0);
}

int i_PCI3009_AnalogOutputWrite1Channel(uint32_t handle, uint8_t channel, uint16_t value)
{
    BEGIN(handle);
    if (channel > 3)
        END(-2);
    if (value > 4095)
        END(-3);
    write_ao(b, channel, value);
    END(0);
}

int i_PCI3009_AnalogOutputWriteMoreChannels(uint32_t handle, uint8_t count, const uint8_t *channels,
                                            const uint16_t *values)
{
    int k;

    BEGIN(handle);
    if (count < 1 || count > 4)
        END(-2);
    for (k = 0; k < count; k++) {
        if (channels[k] > 3)
            END(-(3 + 2 * k));
        if (values[k] > 4095)
            END(-(4 + 2 * k));
    }
    for (k = 0; k < count; k++)
        write_ao(b, channels[k], values[k]);
    END(0);
}
