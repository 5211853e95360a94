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
    double ai[16];
    int open_line[16];
} sig;

/* One event for the interrupt routine, delivered by the worker thread outside the lock. */
struct event {
    int_routine routine;
    uint32_t handle, source, mask, values[17];
};

#define MAX_EVENTS 256
static struct event events[MAX_EVENTS];
static int event_count;

struct board {
    int open;
    uint32_t handle;
    int_routine routine;
    uint16_t ao[4];
    /* analog inputs */
    uint8_t ai_mode, ai_init[16], ai_gain[16], ai_polarity[16];
    int pending;                 /* a single conversion started with the interrupt flag */
    uint8_t pending_count, pending_channels[16];
    uint64_t pending_due;
    uint16_t refresh_mask;
    uint64_t refresh_start, refresh_cycle;
    int compare_enabled;
    uint8_t compare_a_mode[16], compare_b_mode[16];
    double compare_a[16], compare_b[16];
    uint32_t potis[4], saved_potis[4];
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
    int n;

    sig.boards = 1;
    for (n = 0; n < 16; n++) {
        sig.ai[n] = n * 0.5;
        sig.open_line[n] = 0;
    }
    if (!path || !*path || !(f = fopen(path, "r")))
        return;
    while (fgets(line, sizeof line, f)) {
        char *hash = strchr(line, '#');
        double v[3] = { 0, 0, 0 };
        int ch;
        if (hash)
            *hash = 0;
        n = sscanf(line, "%31s %lf %lf %lf", key, &v[0], &v[1], &v[2]);
        if (n < 2)
            continue;
        ch = (int)v[0];
        if (!strcmp(key, "boards") && v[0] >= 0 && v[0] <= MAX_BOARDS)
            sig.boards = (int)v[0];
        else if (!strcmp(key, "ai") && n >= 3 && ch >= 0 && ch < 16)
            sig.ai[ch] = v[1];
        else if (!strcmp(key, "open") && ch >= 0 && ch < 16)
            sig.open_line[ch] = 1;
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

static uint64_t now_ns(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint64_t)ts.tv_sec * 1000000000u + (uint64_t)ts.tv_nsec;
}

/* Nanoseconds of a time in unit 1 (us), 2 (ms) or 3 (s). */
static uint64_t unit_ns(uint8_t unit, uint32_t value)
{
    static const uint64_t ns[] = { 0, 1000, 1000000, 1000000000 };
    return unit <= 3 ? ns[unit] * value : 0;
}

/* Queues an event for the board's interrupt routine; called with the lock held. */
static void raise_event(struct board *b, uint32_t source, uint32_t mask, const uint32_t *values, int n)
{
    struct event *e;
    if (!b->routine || event_count == MAX_EVENTS)
        return;
    e = &events[event_count++];
    memset(e, 0, sizeof *e);
    e->routine = b->routine;
    e->handle = b->handle;
    e->source = source;
    e->mask = mask;
    memcpy(e->values, values, n * sizeof values[0]);
}

static void raise_value(struct board *b, uint32_t source, uint32_t mask, uint32_t value)
{
    raise_event(b, source, mask, &value, 1);
}

static void tick_board(struct board *b, uint64_t now);

struct batch {
    struct event events[MAX_EVENTS];
    int count;
};

static void *deliver(void *arg)
{
    struct batch *batch = arg;
    int i;
    for (i = 0; i < batch->count; i++)
        batch->events[i].routine(batch->events[i].handle, batch->events[i].source,
                                 batch->events[i].mask, batch->events[i].values, 0, NULL);
    return NULL;
}

/* The worker thread: every millisecond it moves each open board on and hands the events to a
   thread of their own, which ends after calling the routines, so that no thread that called
   into the program outlives it and keeps the process from ending. */
static void *worker(void *unused)
{
    static struct batch batch;
    struct timespec ms = { 0, 1000000 };
    pthread_t thread;
    int i;

    (void)unused;
    for (;;) {
        nanosleep(&ms, NULL);
        pthread_mutex_lock(&lock);
        for (i = 0; i < MAX_BOARDS; i++)
            if (boards[i].open)
                tick_board(&boards[i], now_ns());
        batch.count = event_count;
        memcpy(batch.events, events, event_count * sizeof events[0]);
        event_count = 0;
        pthread_mutex_unlock(&lock);
        if (batch.count && !pthread_create(&thread, NULL, deliver, &batch))
            pthread_join(thread, NULL);
    }
    return NULL;
}

static void start_worker(void)
{
    pthread_t thread;
    pthread_create(&thread, NULL, worker, NULL);
    pthread_detach(thread);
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
    static pthread_once_t once = PTHREAD_ONCE_INIT;
    pthread_once(&once, start_worker);
    memset(&boards[index], 0, sizeof boards[index]);
    boards[index].open = 1;
    boards[index].handle = *handle = (uint32_t)index + 1;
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

/* ---------------------------------------------------------------- interrupts */

int i_PCI3009_SetBoardIntRoutine(uint32_t handle, uint32_t calling_mode, uint32_t buffer_size,
                                 uint32_t *buffer_ring0, uint32_t *buffer_ring3, int_routine routine)
{
    (void)calling_mode;
    (void)buffer_size;
    (void)buffer_ring0;
    (void)buffer_ring3;
    BEGIN(handle);
    if (b->routine)
        END(-4);
    b->routine = routine;
    END(0);
}

int i_PCI3009_SetBoardIntRoutineNew(uint32_t handle, int_routine routine)
{
    BEGIN(handle);
    if (b->routine)
        END(-4);
    b->routine = routine;
    END(0);
}

int i_PCI3009_ResetBoardIntRoutine(uint32_t handle)
{
    BEGIN(handle);
    if (!b->routine)
        END(-3);
    b->routine = NULL;
    END(0);
}

/* ------------------------------------------------------------- analog inputs */

static int ai_busy(struct board *b)
{
    return b->pending || b->refresh_mask;
}

static int ai_channels(struct board *b)
{
    return b->ai_mode ? 8 : 16;
}

/* Range of a channel in volts, by its gain (x1, x2, x5, x10) and polarity. */
static void ai_range(struct board *b, int channel, double *low, double *high)
{
    static const double gains[] = { 1, 2, 5, 10 };
    double g = gains[b->ai_gain[channel]];
    *low = b->ai_polarity[channel] ? 0 : -10 / g;
    *high = 10 / g;
}

static uint32_t ai_convert(struct board *b, int channel)
{
    double low, high, v = sig.ai[channel];
    ai_range(b, channel, &low, &high);
    if (v < low)
        v = low;
    if (v > high)
        v = high;
    return (uint32_t)((v - low) / (high - low) * 65535.0 + 0.5);
}

static double ai_volts(struct board *b, int channel, uint32_t raw)
{
    double low, high;
    ai_range(b, channel, &low, &high);
    return low + (raw > 65535 ? 65535 : raw) * (high - low) / 65535.0;
}

int i_PCI3009_AnalogInputInitMode(uint32_t handle, uint8_t mode)
{
    BEGIN(handle);
    if (mode > 1)
        END(-2);
    if (ai_busy(b))
        END(-3);
    b->ai_mode = mode;
    END(0);
}

int i_PCI3009_AnalogInputInitChannel(uint32_t handle, uint8_t channel, uint8_t gain, uint8_t polarity)
{
    BEGIN(handle);
    if (channel >= ai_channels(b))
        END(-2);
    if (gain > 3)
        END(-3);
    if (polarity > 1)
        END(-4);
    if (ai_busy(b))
        END(-5);
    b->ai_init[channel] = 1;
    b->ai_gain[channel] = gain;
    b->ai_polarity[channel] = polarity;
    END(0);
}

/* Checks a list of channels: -2 count, then -(3+2k) number and -(4+2k) not initialised of index k. */
static int check_list(struct board *b, uint8_t count, const uint8_t *channels)
{
    int k;
    if (count < 1 || count > ai_channels(b))
        return -2;
    for (k = 0; k < count; k++) {
        if (channels[k] >= ai_channels(b))
            return -(3 + 2 * k);
        if (!b->ai_init[channels[k]])
            return -(4 + 2 * k);
    }
    return 0;
}

/* Reads channels now, or with the interrupt flag starts a conversion whose values arrive as an
   event (source 0, mask 1, {count, values...}) after the convert time of each channel. */
static int ai_read(struct board *b, uint8_t count, const uint8_t *channels, uint8_t unit,
                   uint16_t time, uint8_t interrupt, uint32_t *values, int first_code)
{
    int k;
    if (unit < 1 || unit > 2)
        return first_code;
    if (time == 0)
        return first_code - 1;
    if (interrupt > 1)
        return first_code - 2;
    if (interrupt && !b->routine)
        return first_code - 3;
    if (ai_busy(b))
        return first_code - 4;
    if (!interrupt) {
        for (k = 0; k < count; k++)
            values[k] = ai_convert(b, channels[k]);
        return 0;
    }
    b->pending = 1;
    b->pending_count = count;
    memcpy(b->pending_channels, channels, count);
    b->pending_due = now_ns() + count * unit_ns(unit, time);
    return 0;
}

int i_PCI3009_AnalogInputRead1Channel(uint32_t handle, uint8_t channel, uint8_t unit, uint16_t time,
                                      uint8_t interrupt, uint32_t *value)
{
    BEGIN(handle);
    if (channel >= ai_channels(b))
        END(-2);
    if (!b->ai_init[channel])
        END(-3);
    END(ai_read(b, 1, &channel, unit, time, interrupt, value, -4));
}

int i_PCI3009_AnalogInputReadMoreChannels(uint32_t handle, uint8_t count, const uint8_t *channels,
                                          uint8_t unit, uint16_t time, uint8_t interrupt,
                                          uint32_t *values)
{
    int rc;
    BEGIN(handle);
    if ((rc = check_list(b, count, channels)))
        END(rc);
    END(ai_read(b, count, channels, unit, time, interrupt, values, -35));
}

int i_PCI3009_AnalogInputConvertDigitalToRealAnalogValue(uint32_t handle, uint8_t channel,
                                                         uint32_t raw, double *volts)
{
    BEGIN(handle);
    if (channel >= ai_channels(b))
        END(-2);
    if (!b->ai_init[channel])
        END(-3);
    *volts = ai_volts(b, channel, raw);
    END(0);
}

int i_PCI3009_AnalogInputConvertMoreDigitalToRealAnalogValues(uint32_t handle, uint8_t count,
                                                              const uint8_t *channels,
                                                              const uint32_t *raw, double *volts)
{
    int k, rc;
    BEGIN(handle);
    if ((rc = check_list(b, count, channels)))
        END(rc);
    for (k = 0; k < count; k++)
        volts[k] = ai_volts(b, channels[k], raw[k]);
    END(0);
}

int i_PCI3009_AnalogInputStartAutoRefresh(uint32_t handle, uint16_t mask, uint8_t unit, uint32_t time)
{
    int c, n = 0;
    BEGIN(handle);
    if (!mask)
        END(-2);
    for (c = 0; c < 16; c++) {
        if (!(mask & (1 << c)))
            continue;
        if (c >= ai_channels(b))
            END(-(3 + 2 * c));
        if (!b->ai_init[c])
            END(-(4 + 2 * c));
        n++;
    }
    if (unit < 1 || unit > 2)
        END(-35);
    if (time == 0 || time > 65535)
        END(-36);
    if (ai_busy(b))
        END(-37);
    b->refresh_mask = mask;
    b->refresh_start = now_ns();
    b->refresh_cycle = n * unit_ns(unit, time);
    END(0);
}

int i_PCI3009_AnalogInputStopAutoRefresh(uint32_t handle)
{
    BEGIN(handle);
    if (!b->refresh_mask)
        END(-2);
    b->refresh_mask = 0;
    END(0);
}

static uint32_t refresh_counter(struct board *b)
{
    return (uint32_t)((now_ns() - b->refresh_start) / b->refresh_cycle);
}

int i_PCI3009_AnalogInputReadAutoRefreshValueAndCounter(uint32_t handle, uint32_t *values,
                                                        uint32_t *counter)
{
    int c;
    BEGIN(handle);
    if (!b->refresh_mask)
        END(-2);
    for (c = 0; c < 16; c++)
        values[c] = (b->refresh_mask & (1 << c)) ? ai_convert(b, c) : 0;
    *counter = refresh_counter(b);
    END(0);
}

int i_PCI3009_AnalogInputInitCompareLogic(uint32_t handle, uint8_t channel, uint8_t a_mode,
                                          double a_value, uint8_t b_mode, double b_value)
{
    BEGIN(handle);
    if (channel >= ai_channels(b))
        END(-2);
    if (!b->ai_init[channel])
        END(-3);
    if (a_mode > 3)
        END(-5);
    if (a_value != a_value)
        END(-6);
    if (b_mode > 3)
        END(-7);
    if (b_value != b_value)
        END(-8);
    if (ai_busy(b))
        END(-9);
    b->compare_a_mode[channel] = a_mode;
    b->compare_a[channel] = a_value;
    b->compare_b_mode[channel] = b_mode;
    b->compare_b[channel] = b_value;
    END(0);
}

int i_PCI3009_AnalogInputEnableDisableCompareLogic(uint32_t handle, uint8_t flag)
{
    BEGIN(handle);
    if (flag > 1)
        END(-2);
    b->compare_enabled = flag;
    END(0);
}

/* Range of a channel's converted value against its levels A and B: 1 first (below A),
   2 second (from A to below B), 3 third (B and above), 0 no level used. */
static int compare_range(struct board *b, int channel, double volts)
{
    int a = b->compare_a_mode[channel] != 0, bb = b->compare_b_mode[channel] != 0;
    if (a && volts < b->compare_a[channel])
        return 1;
    if (bb && volts >= b->compare_b[channel])
        return 3;
    return (a || bb) ? 2 : 0;
}

static int channel_range(struct board *b, int channel)
{
    return compare_range(b, channel, ai_volts(b, channel, ai_convert(b, channel)));
}

/* Two bits a channel, channel c at bits 2c and 2c+1: its range (0 to 3). */
int i_PCI3009_AnalogInputGetAllCompareLogicStates(uint32_t handle, uint32_t *states)
{
    int c;
    BEGIN(handle);
    if (!b->compare_enabled)
        END(-2);
    *states = 0;
    for (c = 0; c < ai_channels(b); c++)
        if (b->ai_init[c])
            *states |= (uint32_t)channel_range(b, c) << (2 * c);
    END(0);
}

/* Bit 0 open line, bits 1 to 3 first, second and third range. */
int i_PCI3009_AnalogInputGetSingleCompareLogicStates(uint32_t handle, uint8_t channel, uint8_t *state)
{
    int range;
    BEGIN(handle);
    if (channel >= ai_channels(b))
        END(-2);
    if (!b->ai_init[channel])
        END(-3);
    if (!b->compare_enabled)
        END(-4);
    range = channel_range(b, channel);
    *state = (uint8_t)(sig.open_line[channel] | (range ? 1 << range : 0));
    END(0);
}

/* Fills the 24-byte package documented in cl_PCI3009.cs. */
int i_PCI3009_AnalogInputGetAutoRefreshCompareLogicStates(uint32_t handle, uint8_t channel,
                                                          uint8_t *package, uint32_t size)
{
    uint32_t counter;
    double volts;
    int range;
    BEGIN(handle);
    if (channel >= ai_channels(b))
        END(-2);
    if (!b->ai_init[channel])
        END(-3);
    if (size != 24)
        END(-4);
    if (!b->compare_enabled)
        END(-5);
    if (!(b->refresh_mask & (1 << channel)))
        END(-6);
    counter = refresh_counter(b);
    volts = ai_volts(b, channel, ai_convert(b, channel));
    range = compare_range(b, channel, volts);
    memset(package, 0, 24);
    memcpy(package, &counter, 4);
    memcpy(package + 8, &volts, 8);
    package[16] = (uint8_t)sig.open_line[channel];
    package[17] = range == 1;
    package[18] = range == 2;
    package[19] = range == 3;
    END(0);
}

int i_PCI3009_ReadPotis(uint32_t handle, uint8_t potis, uint32_t *value)
{
    BEGIN(handle);
    if (potis > 3)
        END(-2);
    *value = b->potis[potis];
    END(0);
}

int i_PCI3009_WritePotis(uint32_t handle, uint8_t potis, uint32_t value)
{
    BEGIN(handle);
    if (potis > 3)
        END(-2);
    b->potis[potis] = value;
    END(0);
}

int i_PCI3009_SavePotis(uint32_t handle)
{
    BEGIN(handle);
    memcpy(b->saved_potis, b->potis, sizeof b->potis);
    END(0);
}

static void tick_analog_inputs(struct board *b, uint64_t now)
{
    int k;
    if (b->pending && now >= b->pending_due) {
        uint32_t values[17];
        b->pending = 0;
        values[0] = b->pending_count;
        for (k = 0; k < b->pending_count; k++)
            values[1 + k] = ai_convert(b, b->pending_channels[k]);
        raise_event(b, 0, 1, values, 1 + b->pending_count);
    }
}

/* ------------------------------------------------------------------ worker */

static void tick_board(struct board *b, uint64_t now)
{
    tick_analog_inputs(b, now);
}
