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
#include <sys/mman.h>
#include <time.h>

#define MAX_BOARDS 16

typedef void (*int_routine)(uint32_t handle, uint32_t source, uint32_t mask, uint32_t *values,
                            uint32_t calling_mode, uint32_t *shared_memory);

/* Inputs the boards see, from the signals file. */
static struct {
    int boards;
    double ai[16];
    int open_line[16];
    double counter_rate, strobe_ms, chrono_us, pulses, trigger_ms;
    uint32_t di, ssi_position[3], ssi_turns[3];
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
    int legacy_routine;           /* installed with i_PCI3009_SetBoardIntRoutine */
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
    /* incremental counter: counter_base is the value at counter_time (the 32-bit counter, or
       the two 16-bit counters), counter_rate the counts/s since then */
    int counter_init;
    uint8_t counter_range;
    uint32_t counter_base[2];
    uint64_t counter_time;
    double counter_rate;
    uint32_t latch[2];
    uint8_t latch_status[2], strobe_init[2], strobe_level[2], latched_ud, carried[2];
    int latch_interrupt;
    uint64_t next_strobe;
    uint8_t index_init, index_enabled, reference_init, reference_level, source, filter, counter_out;
    int counter_compare_init, counter_compare_enabled;
    uint32_t counter_compare_value, compare_last;
    int frequency_init, frequency_enabled;
    uint64_t frequency_interval, frequency_start;
    /* chronometer: measurements of chrono_us each, from chrono_start */
    int chrono_init, chrono_enabled;
    uint8_t chrono_cycle, chrono_interrupt, chrono_unit;
    uint32_t chrono_real;
    uint64_t chrono_start, chrono_raised, chrono_read;
    /* SSI */
    int ssi_init, ssi_acquired;
    uint8_t ssi_profile, ssi_position_length, ssi_turn_length;
    uint32_t ssi_position[3], ssi_turns[3];
    /* digital I/O module: channels 0-3 (A) and 4-7 (B), each group input (0) or output (1) */
    int dio_init, dio_memory;
    uint8_t dio_outputs, dio_port;
    /* board digital outputs, and the timers/counters/watchdogs */
    uint8_t digital_outputs, filter_enabled;
    uint32_t filter_time;
    struct tcw {
        int init, enabled;
        uint32_t mode, reload, action;
        uint8_t base, interrupt, trigger, output;
        uint64_t start, zeros;
    } tcw[3];
    /* sequence: blocks of sequences_per_interrupt sequences from sequence_start on */
    int sequence_init, sequence_started, sequence_overflow;
    uint8_t sequence_count, sequence_channels[16];
    uint32_t sequence_number, sequences_per_interrupt;
    uint64_t sequence_period, sequence_start, sequence_done;
    uint16_t queue[65536];        /* sequence values not read yet */
    uint32_t queued;
    /* hardware trigger */
    uint8_t trigger_action, trigger_level;
    uint32_t trigger_count, trigger_cycles;
    uint64_t trigger_armed;
};

/* Blocks for the legacy routine, whose event carries a 32-bit address. */
static uint32_t *legacy_block[MAX_BOARDS];
static size_t legacy_size[MAX_BOARDS];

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
    sig.counter_rate = 1000;
    sig.strobe_ms = 500;
    sig.chrono_us = 1500000;
    sig.pulses = 1000;
    sig.trigger_ms = 100;
    sig.di = 0;
    for (n = 0; n < 3; n++) {
        sig.ssi_position[n] = n * 1000;
        sig.ssi_turns[n] = 0;
    }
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
        if (n >= 1 && !strcmp(key, "di"))
            sscanf(line, "%*s %x", &sig.di);
        if (n < 2)
            continue;
        ch = (int)v[0];
        if (!strcmp(key, "boards") && v[0] >= 0 && v[0] <= MAX_BOARDS)
            sig.boards = (int)v[0];
        else if (!strcmp(key, "ai") && n >= 3 && ch >= 0 && ch < 16)
            sig.ai[ch] = v[1];
        else if (!strcmp(key, "open") && ch >= 0 && ch < 16)
            sig.open_line[ch] = 1;
        else if (!strcmp(key, "counter"))
            sig.counter_rate = v[0];
        else if (!strcmp(key, "strobe") && v[0] > 0)
            sig.strobe_ms = v[0];
        else if (!strcmp(key, "chrono") && v[0] > 0)
            sig.chrono_us = v[0];
        else if (!strcmp(key, "pulses") && v[0] >= 0)
            sig.pulses = v[0];
        else if (!strcmp(key, "trigger") && v[0] > 0)
            sig.trigger_ms = v[0];
        else if (!strcmp(key, "ssi") && n >= 4 && ch >= 0 && ch < 3) {
            sig.ssi_position[ch] = (uint32_t)v[1];
            sig.ssi_turns[ch] = (uint32_t)v[2];
        }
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

/* Nanoseconds of a time unit 0 (ns), 1 (us), 2 (ms), 3 (s) or 4 (mn). */
static const uint64_t unit_table[] = { 1, 1000, 1000000, 1000000000, 60000000000u };

/* Nanoseconds of a time in unit 1 (us), 2 (ms) or 3 (s). */
static uint64_t unit_ns(uint8_t unit, uint32_t value)
{
    return unit >= 1 && unit <= 3 ? unit_table[unit] * value : 0;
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
    b->legacy_routine = 1;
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
    b->legacy_routine = 0;
    END(0);
}

/* ------------------------------------------------------------- analog inputs */

static int ai_busy(struct board *b)
{
    return b->pending || b->refresh_mask || b->sequence_started;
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

/* ------------------------------------------------------------------ sequence */

static uint64_t time_ns(uint8_t unit, uint16_t time, int *code)
{
    if (unit < 1 || unit > 2)
        *code = -1;
    else if (time == 0 || (unit == 1 && time < 10))
        *code = -2;
    return unit_ns(unit, time);
}

int i_PCI3009_AnalogInputInitSequence(uint32_t handle, uint8_t count, const uint8_t *channels,
                                      uint8_t convert_unit, uint16_t convert_time, uint8_t delay_mode,
                                      uint8_t delay_unit, uint16_t delay_time, uint32_t number,
                                      uint8_t use_dma, uint32_t per_interrupt)
{
    int rc, convert_code = 0, delay_code = 0;
    uint64_t convert, delay = 0;
    BEGIN(handle);
    if ((rc = check_list(b, count, channels)))
        END(rc);
    convert = time_ns(convert_unit, convert_time, &convert_code);
    if (convert_code)
        END(-34 + convert_code);
    if (delay_mode > 2)
        END(-37);
    if (delay_mode) {
        delay = time_ns(delay_unit, delay_time, &delay_code);
        if (delay_code)
            END(-37 + delay_code);
    }
    if (use_dma > 1)
        END(-40);
    if (per_interrupt == 0)
        END(-41);
    if (ai_busy(b))
        END(-42);
    b->sequence_init = 1;
    b->sequence_count = count;
    memcpy(b->sequence_channels, channels, count);
    b->sequence_period = count * convert + delay;
    b->sequence_number = number;
    b->sequences_per_interrupt = per_interrupt;
    END(0);
}

/* The acquisition starts at once, or with a trigger after `count` trigger edges. */
int i_PCI3009_AnalogInputStartSequence(uint32_t handle)
{
    uint64_t now = now_ns();
    BEGIN(handle);
    if (!b->sequence_init)
        END(-2);
    if (!b->routine)
        END(-3);
    if (b->sequence_started)
        END(-4);
    b->sequence_started = 1;
    b->sequence_overflow = 0;
    b->sequence_done = 0;
    b->queued = 0;
    b->trigger_armed = now;
    b->sequence_start = now + (b->trigger_action ? (uint64_t)(b->trigger_count * sig.trigger_ms * 1e6) : 0);
    END(0);
}

int i_PCI3009_AnalogInputStopSequence(uint32_t handle)
{
    BEGIN(handle);
    if (!b->sequence_started)
        END(-2);
    b->sequence_started = 0;
    END(0);
}

int i_PCI3009_AnalogInputReleaseSequence(uint32_t handle)
{
    BEGIN(handle);
    if (!b->sequence_init)
        END(-2);
    if (b->sequence_started)
        END(-3);
    b->sequence_init = 0;
    b->queued = 0;
    END(0);
}

/* Copies up to size bytes of queued values and returns the bytes copied. */
int l_PCI3009_ReadSequenceData(uint32_t handle, uint32_t size, uint16_t *data)
{
    uint32_t n;
    BEGIN(handle);
    n = size / 2 < b->queued ? size / 2 : b->queued;
    memcpy(data, b->queue, n * 2);
    memmove(b->queue, b->queue + n, (b->queued - n) * 2);
    b->queued -= n;
    END((int)(n * 2));
}

/* Value j of a block is channel j mod the list length. */
int i_PCI3009_AnalogInputConvertDMADigitalToRealAnalogValuesNew(uint32_t handle, uint32_t size,
                                                                const uint16_t *raw, double *volts)
{
    uint32_t j;
    BEGIN(handle);
    if (!b->sequence_init)
        END(-2);
    for (j = 0; j < size; j++)
        volts[j] = ai_volts(b, b->sequence_channels[j % b->sequence_count], raw[j]);
    END(0);
}

/* The legacy layout: the size (2 x values) in element 1, the values from element 4 on. */
int i_PCI3009_AnalogInputConvertDMADigitalToRealAnalogValues(uint32_t handle, const uint32_t *legacy,
                                                             double *volts)
{
    uint32_t j;
    BEGIN(handle);
    if (!b->sequence_init)
        END(-2);
    for (j = 0; j < legacy[1] / 2; j++)
        volts[j] = ai_volts(b, b->sequence_channels[j % b->sequence_count], legacy[4 + j]);
    END(0);
}

int i_PCI3009_AnalogInputEnableDisableHardwareTrigger(uint32_t handle, uint8_t action, uint8_t level,
                                                      uint32_t count, uint32_t cycles)
{
    BEGIN(handle);
    if (action != 0 && action != 1 && action != 0x11)
        END(-2);
    if (action && level != 2 && level != 4 && level != 6)
        END(-3);
    if (action && (count < 1 || count > 65535))
        END(-4);
    if (action && (cycles < 1 || cycles > 65535))
        END(-5);
    if (b->sequence_started)
        END(-6);
    b->trigger_action = action;
    b->trigger_level = level;
    b->trigger_count = count;
    b->trigger_cycles = cycles;
    END(0);
}

/* Status 1 while the acquisition waits for its trigger edges; count the edges counted; state
   the level of the trigger input. */
int i_PCI3009_AnalogInputGetHardwareTriggerStatus(uint32_t handle, uint8_t *action, uint8_t *status,
                                                  uint32_t *count, uint8_t *state)
{
    uint64_t edges, now = now_ns();
    BEGIN(handle);
    edges = (uint64_t)((double)(now - b->trigger_armed) / (sig.trigger_ms * 1e6));
    *action = b->trigger_action;
    *status = b->trigger_action && b->sequence_started && now < b->sequence_start;
    *count = !b->trigger_action || !b->sequence_started ? 0
             : edges < b->trigger_count ? (uint32_t)edges : b->trigger_count;
    *state = (uint8_t)(edges & 1);
    END(0);
}

/* Memory at an address below 4 GiB, tried at each 256 MiB step from 256 MiB. */
static uint32_t *map_below_4g(size_t size)
{
    uintptr_t at;
    for (at = 0x10000000; at < 0xF0000000; at += 0x10000000) {
        void *p = mmap((void *)at, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
        if (p != MAP_FAILED && (uintptr_t)p + size <= 0xFFFFFFFFu)
            return p;
        if (p != MAP_FAILED)
            munmap(p, size);
    }
    return NULL;
}

/* After each sequences_per_interrupt sequences a block is queued (New routine) or handed over
   at a 32-bit address (legacy routine), and its event raised. */
static void tick_sequence(struct board *b, uint64_t now)
{
    uint64_t total;
    uint32_t n, s, k, index = (uint32_t)(b - boards);
    if (!b->sequence_started || b->sequence_overflow || now < b->sequence_start)
        return;
    total = (now - b->sequence_start) / b->sequence_period;
    if (b->sequence_number && total > b->sequence_number)
        total = b->sequence_number;
    n = b->sequences_per_interrupt * b->sequence_count;
    while (total - b->sequence_done >= b->sequences_per_interrupt) {
        b->sequence_done += b->sequences_per_interrupt;
        if (b->legacy_routine) {
            if (legacy_size[index] < n) {
                if (legacy_block[index])
                    munmap(legacy_block[index], legacy_size[index] * 4);
                legacy_block[index] = map_below_4g(n * 4);
                legacy_size[index] = legacy_block[index] ? n : 0;
            }
            if (legacy_size[index]) {
                uint32_t values[4] = { 2 * n, 2 * n, 0, (uint32_t)(uintptr_t)legacy_block[index] };
                for (s = 0; s < b->sequences_per_interrupt; s++)
                    for (k = 0; k < b->sequence_count; k++)
                        legacy_block[index][s * b->sequence_count + k] = ai_convert(b, b->sequence_channels[k]);
                raise_event(b, 0, 4, values, 4);
            }
            return; /* one block a tick: the next one reuses the address */
        }
        if (b->queued + n > sizeof b->queue / sizeof b->queue[0]) {
            b->sequence_overflow = 1;
            raise_value(b, 5, 1, 0);
            return;
        }
        for (s = 0; s < b->sequences_per_interrupt; s++)
            for (k = 0; k < b->sequence_count; k++)
                b->queue[b->queued++] = (uint16_t)ai_convert(b, b->sequence_channels[k]);
        raise_value(b, 0, 4, 0);
    }
}

/* ------------------------------------------------------------------- counter */

#define COUNTER(h) BEGIN(h); if (!b->counter_init) END(-3)

/* Counts since counter_time, at the rate of the signals when the counter was last set. */
static int64_t counted(struct board *b, uint64_t now)
{
    return (int64_t)(b->counter_rate * (double)(now - b->counter_time) / 1e9);
}

static uint32_t count16(struct board *b, int counter, uint64_t now)
{
    return (uint16_t)(b->counter_base[counter] + counted(b, now));
}

static uint32_t count32(struct board *b, uint64_t now)
{
    if (b->counter_range == 16)
        return count16(b, 1, now) << 16 | count16(b, 0, now);
    return b->counter_base[0] + (uint32_t)counted(b, now);
}

/* Carry or borrow: the count went past its end or below 0 since it was set. */
static uint8_t carry(struct board *b, int counter, double top, uint64_t now)
{
    double v = (double)b->counter_base[counter] + (double)counted(b, now);
    return b->carried[counter] || v < 0 || v >= top;
}

static void set_counter(struct board *b, int counter, uint32_t value)
{
    uint64_t now = now_ns();
    if (b->counter_range == 16) {
        b->carried[!counter] = carry(b, !counter, 65536.0, now);
        b->counter_base[!counter] = count16(b, !counter, now);
    }
    b->carried[counter] = 0;
    b->counter_base[counter] = value;
    b->counter_time = now;
    b->counter_rate = sig.counter_rate;
    b->compare_last = count32(b, now);
}

int i_PCI3009_InitCounter(uint32_t handle, uint8_t range, uint8_t first_mode, uint8_t first_option,
                          uint8_t second_mode, uint8_t second_option)
{
    BEGIN(handle);
    if (range != 0 && range != 16)
        END(-3);
    if (first_mode != 0 && first_mode != 3 && first_mode != 0x0F && first_mode != 0x80)
        END(-4);
    if (first_option != 0 && first_option != 0x60)
        END(-5);
    if (second_mode != 0 && second_mode != 3 && second_mode != 0x0F && second_mode != 0x80)
        END(-6);
    if (second_option != 0 && second_option != 0x60)
        END(-7);
    b->counter_init = 1;
    b->counter_range = range;
    b->counter_base[1] = b->carried[1] = 0;
    set_counter(b, 0, 0);
    END(0);
}

int i_PCI3009_ClearCounterValue(uint32_t handle)
{
    COUNTER(handle);
    b->counter_base[1] = b->carried[1] = 0;
    set_counter(b, 0, 0);
    END(0);
}

int i_PCI3009_Read32BitCounterValue(uint32_t handle, uint32_t *value)
{
    COUNTER(handle);
    *value = count32(b, now_ns());
    END(0);
}

int i_PCI3009_Write32BitCounterValue(uint32_t handle, uint32_t value)
{
    COUNTER(handle);
    if (b->counter_range == 16) {
        set_counter(b, 0, value & 0xFFFF);
        set_counter(b, 1, value >> 16);
    } else
        set_counter(b, 0, value);
    END(0);
}

int i_PCI3009_Read16BitCounterValue(uint32_t handle, uint8_t counter, uint32_t *value)
{
    COUNTER(handle);
    if (counter > 1)
        END(-4);
    if (b->counter_range != 16)
        END(-5);
    *value = count16(b, counter, now_ns());
    END(0);
}

int i_PCI3009_Write16BitCounterValue(uint32_t handle, uint8_t counter, uint16_t value)
{
    COUNTER(handle);
    if (counter > 1)
        END(-4);
    if (b->counter_range != 16)
        END(-5);
    set_counter(b, counter, value);
    END(0);
}

int i_PCI3009_LatchCounter(uint32_t handle, uint8_t reg)
{
    COUNTER(handle);
    if (reg > 1)
        END(-4);
    b->latch[reg] = count32(b, now_ns());
    b->latch_status[reg] = 1;
    END(0);
}

int i_PCI3009_ReadLatchRegisterStatus(uint32_t handle, uint8_t reg, uint8_t *status)
{
    COUNTER(handle);
    if (reg > 1)
        END(-4);
    *status = b->latch_status[reg];
    END(0);
}

int i_PCI3009_ReadLatchRegisterValue(uint32_t handle, uint8_t reg, uint32_t *value)
{
    COUNTER(handle);
    if (reg > 1)
        END(-4);
    *value = b->latch[reg];
    b->latch_status[reg] = 0;
    END(0);
}

int i_PCI3009_InitExternalStrobe(uint32_t handle, uint8_t strobe, uint8_t level)
{
    COUNTER(handle);
    if (strobe > 1)
        END(-4);
    if (level > 1)
        END(-5);
    b->strobe_init[strobe] = 1;
    b->strobe_level[strobe] = level;
    END(0);
}

int i_PCI3009_EnableLatchInterrupt(uint32_t handle)
{
    COUNTER(handle);
    if (!b->routine)
        END(-4);
    b->latch_interrupt = 1;
    b->next_strobe = now_ns() + (uint64_t)(sig.strobe_ms * 1e6);
    END(0);
}

int i_PCI3009_DisableLatchInterrupt(uint32_t handle)
{
    COUNTER(handle);
    b->latch_interrupt = 0;
    END(0);
}

static uint8_t up_down(struct board *b)
{
    return b->counter_rate >= 0;
}

int i_PCI3009_GetUDStatus(uint32_t handle, uint8_t *status)
{
    COUNTER(handle);
    *status = up_down(b);
    END(0);
}

int i_PCI3009_GetUASStatus(uint32_t handle, uint8_t *status)
{
    return i_PCI3009_GetUDStatus(handle, status);
}

int i_PCI3009_GetInterruptUDLatchedStatus(uint32_t handle, uint8_t *status)
{
    COUNTER(handle);
    *status = b->latched_ud;
    END(0);
}

int i_PCI3009_GetCBStatus(uint32_t handle, uint8_t *status)
{
    COUNTER(handle);
    *status = b->counter_range == 16 ? carry(b, 0, 65536.0, now_ns()) | carry(b, 1, 65536.0, now_ns())
                                     : carry(b, 0, 4294967296.0, now_ns());
    END(0);
}

int i_PCI3009_Get16BitCBStatus(uint32_t handle, uint8_t *status0, uint8_t *status1)
{
    COUNTER(handle);
    if (b->counter_range != 16)
        END(-4);
    *status0 = carry(b, 0, 65536.0, now_ns());
    *status1 = carry(b, 1, 65536.0, now_ns());
    END(0);
}

int i_PCI3009_CounterAutoTest(uint32_t handle, uint8_t *status)
{
    COUNTER(handle);
    *status = 0;
    END(0);
}

int i_PCI3009_SetInputFilter(uint32_t handle, uint8_t filter)
{
    COUNTER(handle);
    if (filter > 7)
        END(-4);
    b->filter = filter;
    END(0);
}

int i_PCI3009_InitIndex(uint32_t handle, uint8_t reference_action, uint8_t index_operation,
                        uint8_t auto_mode, uint8_t interrupt)
{
    COUNTER(handle);
    if (reference_action > 1)
        END(-4);
    if (index_operation > 5)
        END(-5);
    if (auto_mode > 1)
        END(-6);
    if (interrupt > 1)
        END(-7);
    b->index_init = 1;
    END(0);
}

static int set_index(uint32_t handle, uint8_t enabled)
{
    COUNTER(handle);
    if (!b->index_init)
        END(-4);
    b->index_enabled = enabled;
    END(0);
}

int i_PCI3009_EnableIndex(uint32_t handle)
{
    return set_index(handle, 1);
}

int i_PCI3009_DisableIndex(uint32_t handle)
{
    return set_index(handle, 0);
}

/* The simulated encoder has no index pulse: the status says none was seen. */
int i_PCI3009_GetIndexStatus(uint32_t handle, uint8_t *status)
{
    COUNTER(handle);
    if (!b->index_init)
        END(-4);
    *status = 0;
    END(0);
}

int i_PCI3009_SetIndexAndReferenceSource(uint32_t handle, uint8_t source)
{
    COUNTER(handle);
    if (source > 1)
        END(-4);
    b->source = source;
    END(0);
}

int i_PCI3009_InitReference(uint32_t handle, uint8_t level)
{
    COUNTER(handle);
    if (level > 1)
        END(-4);
    b->reference_init = 1;
    b->reference_level = level;
    END(0);
}

/* The reference input stays at rest: the status says it was not reached. */
int i_PCI3009_GetReferenceStatus(uint32_t handle, uint8_t *status)
{
    COUNTER(handle);
    if (!b->reference_init)
        END(-4);
    *status = 0;
    END(0);
}

int i_PCI3009_InitCompareLogic(uint32_t handle, uint32_t value)
{
    COUNTER(handle);
    b->counter_compare_init = 1;
    b->counter_compare_value = value;
    END(0);
}

int i_PCI3009_EnableCompareLogic(uint32_t handle)
{
    COUNTER(handle);
    if (!b->counter_compare_init)
        END(-4);
    b->counter_compare_enabled = 1;
    b->compare_last = count32(b, now_ns());
    END(0);
}

int i_PCI3009_DisableCompareLogic(uint32_t handle)
{
    COUNTER(handle);
    b->counter_compare_enabled = 0;
    END(0);
}

int i_PCI3009_InitFrequencyMeasurement(uint32_t handle, uint8_t unit, uint32_t interval,
                                       uint32_t *real_interval)
{
    COUNTER(handle);
    if (unit > 4)
        END(-4);
    if (interval == 0)
        END(-5);
    b->frequency_init = 1;
    b->frequency_interval = unit_table[unit] * interval;
    *real_interval = interval;
    END(0);
}

int i_PCI3009_EnableFrequencyMeasurement(uint32_t handle, uint8_t interrupt)
{
    COUNTER(handle);
    if (!b->frequency_init)
        END(-4);
    if (interrupt > 1)
        END(-5);
    b->frequency_enabled = 1;
    b->frequency_start = now_ns();
    END(0);
}

int i_PCI3009_DisableFrequencyMeasurement(uint32_t handle)
{
    COUNTER(handle);
    if (!b->frequency_enabled)
        END(-4);
    b->frequency_enabled = 0;
    END(0);
}

/* Status 1 once an interval has passed since the enable; the value is the pulses of one
   interval. */
int i_PCI3009_ReadFrequencyMeasurement(uint32_t handle, uint8_t *status, uint8_t *ud, uint32_t *value)
{
    double rate = sig.counter_rate < 0 ? -sig.counter_rate : sig.counter_rate;
    COUNTER(handle);
    if (!b->frequency_enabled)
        END(-4);
    *status = now_ns() - b->frequency_start >= b->frequency_interval;
    *ud = sig.counter_rate >= 0;
    *value = *status ? (uint32_t)(rate * (double)b->frequency_interval / 1e9 + 0.5) : 0;
    END(0);
}

static int set_counter_output(uint32_t handle, uint8_t level)
{
    COUNTER(handle);
    b->counter_out = level;
    out_line("counter-out %u", level);
    END(0);
}

int i_PCI3009_SetDigitalChlOn(uint32_t handle)
{
    return set_counter_output(handle, 1);
}

int i_PCI3009_SetDigitalChlOff(uint32_t handle)
{
    return set_counter_output(handle, 0);
}

/* External strobes A and B each latch the count into register 0 and 1 every strobe period and
   raise their event; the compare logic raises one when the count passes the compare value. */
static void tick_counter(struct board *b, uint64_t now)
{
    uint32_t count;
    int s, n;
    if (!b->counter_init)
        return;
    for (n = 0; b->latch_interrupt && now >= b->next_strobe && n < 100; n++) {
        b->next_strobe += (uint64_t)(sig.strobe_ms * 1e6);
        for (s = 0; s < 2; s++) {
            if (!b->strobe_init[s])
                continue;
            b->latch[s] = count32(b, now);
            b->latch_status[s] = 1;
            b->latched_ud = up_down(b);
            raise_value(b, 1, (s ? 2 : 1) | (b->strobe_level[s] ? 0 : 0x10000), b->latch[s]);
        }
    }
    if (b->counter_compare_enabled) {
        /* distances from the last count, in the counting direction */
        uint32_t moved, to_value;
        count = count32(b, now);
        moved = up_down(b) ? count - b->compare_last : b->compare_last - count;
        to_value = up_down(b) ? b->counter_compare_value - b->compare_last
                              : b->compare_last - b->counter_compare_value;
        if (to_value && to_value <= moved)
            raise_value(b, 1, 4, b->counter_compare_value);
        b->compare_last = count;
    }
}

/* ------------------------------------------------------------ digital inputs */

/* The board inputs, the chronometer inputs E, F, G and the SSI inputs read the low bits of the
   digital inputs of the signals. */
static int read_input(uint32_t handle, uint8_t channel, uint8_t last, uint8_t *status)
{
    BEGIN(handle);
    if (channel > last)
        END(-2);
    *status = (sig.di >> channel) & 1;
    END(0);
}

static int read_inputs(uint32_t handle, uint8_t mask, uint8_t *value)
{
    BEGIN(handle);
    *value = sig.di & mask;
    END(0);
}

/* --------------------------------------------------------------- chronometer */

static uint64_t chrono_tick(struct board *b)
{
    return b->chrono_real * unit_table[b->chrono_unit];
}

/* Measurements finished since the enable: one in single mode, one each chrono_us in cycle mode. */
static uint64_t chrono_finished(struct board *b, uint64_t now)
{
    uint64_t n = (now - b->chrono_start) / (uint64_t)(sig.chrono_us * 1000);
    return b->chrono_cycle || n < 1 ? n : 1;
}

/* A measurement's value in ticks of the real interval; above 32 bits it overflows. */
static uint64_t chrono_value(struct board *b)
{
    return (uint64_t)(sig.chrono_us * 1000 / chrono_tick(b) + 0.5);
}

int i_PCI3009_InitChrono(uint32_t handle, uint8_t mode, uint8_t unit, uint32_t interval,
                         uint32_t *real_interval)
{
    static const uint32_t low[] = { 50, 1, 1, 1, 1 };
    static const uint32_t high[] = { 4294967295u, 107374182, 107374, 107, 2 };
    BEGIN(handle);
    if (mode > 7)
        END(-2);
    if (unit > 4)
        END(-3);
    if (interval < low[unit] || interval > high[unit])
        END(-4);
    if (unit == 0)
        interval = interval / 50 * 50 + (interval % 50 >= 25 ? 50 : 0);
    b->chrono_init = 1;
    b->chrono_enabled = 0;
    b->chrono_unit = unit;
    b->chrono_real = *real_interval = interval;
    END(0);
}

int i_PCI3009_EnableChrono(uint32_t handle, uint8_t cycle, uint8_t interrupt)
{
    BEGIN(handle);
    if (cycle > 1)
        END(-2);
    if (interrupt > 1)
        END(-3);
    if (!b->chrono_init)
        END(-4);
    if (interrupt && !b->routine)
        END(-5);
    b->chrono_enabled = 1;
    b->chrono_cycle = cycle;
    b->chrono_interrupt = interrupt;
    b->chrono_start = now_ns();
    b->chrono_raised = b->chrono_read = 0;
    END(0);
}

int i_PCI3009_DisableChrono(uint32_t handle)
{
    BEGIN(handle);
    if (!b->chrono_init)
        END(-2);
    b->chrono_enabled = 0;
    END(0);
}

/* 0 not started, 1 running, 2 stopped with a value, 3 overflow. */
static uint8_t chrono_status(struct board *b, uint64_t now)
{
    if (!b->chrono_enabled)
        return 0;
    if (b->chrono_cycle || !chrono_finished(b, now))
        return 1;
    return chrono_value(b) > 0xFFFFFFFFu ? 3 : 2;
}

int i_PCI3009_GetChronoProgressStatus(uint32_t handle, uint8_t *status)
{
    BEGIN(handle);
    if (!b->chrono_init)
        END(-2);
    *status = chrono_status(b, now_ns());
    END(0);
}

/* Waits at most the timeout for a finished measurement not read yet (status 4 when none came). */
int i_PCI3009_ReadChronoValue(uint32_t handle, uint32_t timeout, uint8_t *status, uint32_t *value)
{
    struct timespec ms = { 0, 1000000 };
    uint64_t deadline = now_ns() + (uint64_t)timeout * 1000000, finished;
    for (;;) {
        BEGIN(handle);
        if (timeout > 65535)
            END(-2);
        if (!b->chrono_init)
            END(-3);
        finished = b->chrono_enabled ? chrono_finished(b, now_ns()) : 0;
        if (!b->chrono_enabled) {
            *status = 0;
            END(0);
        }
        if (finished > b->chrono_read) {
            b->chrono_read = finished;
            *status = chrono_value(b) > 0xFFFFFFFFu ? 3 : 2;
            if (*status == 2)
                *value = (uint32_t)chrono_value(b);
            END(0);
        }
        if (now_ns() >= deadline) {
            *status = 4;
            END(0);
        }
        pthread_mutex_unlock(&lock);
        nanosleep(&ms, NULL);
    }
}

int i_PCI3009_ConvertChronoValue(uint32_t handle, uint32_t value, uint32_t *hours, uint8_t *minutes,
                                 uint8_t *seconds, uint32_t *ms, uint32_t *us, uint32_t *ns)
{
    unsigned __int128 t;
    BEGIN(handle);
    if (!b->chrono_init)
        END(-2);
    t = (unsigned __int128)value * chrono_tick(b);
    *ns = (uint32_t)(t % 1000);
    *us = (uint32_t)(t / 1000 % 1000);
    *ms = (uint32_t)(t / 1000000 % 1000);
    *seconds = (uint8_t)(t / 1000000000 % 60);
    *minutes = (uint8_t)(t / 60000000000u % 60);
    *hours = (uint32_t)(t / 3600000000000u);
    END(0);
}

static int set_chrono_output(uint32_t handle, uint8_t channel, int level)
{
    BEGIN(handle);
    if (channel > 2)
        END(-2);
    out_line("chrono-out %u %d", channel, level);
    END(0);
}

int i_PCI3009_SetChronoChlOn(uint32_t handle, uint8_t channel)
{
    return set_chrono_output(handle, channel, 1);
}

int i_PCI3009_SetChronoChlOff(uint32_t handle, uint8_t channel)
{
    return set_chrono_output(handle, channel, 0);
}

int i_PCI3009_ReadChronoChlValue(uint32_t handle, uint8_t channel, uint8_t *status)
{
    return read_input(handle, channel, 2, status);
}

int i_PCI3009_ReadChronoPortValue(uint32_t handle, uint8_t *value)
{
    return read_inputs(handle, 7, value);
}

static void tick_chrono(struct board *b, uint64_t now)
{
    uint64_t finished;
    if (!b->chrono_enabled || !b->chrono_interrupt)
        return;
    finished = chrono_finished(b, now);
    if (finished > b->chrono_raised && chrono_value(b) <= 0xFFFFFFFFu)
        raise_value(b, 1, 1, (uint32_t)chrono_value(b));
    b->chrono_raised = finished;
}

/* ----------------------------------------------------------------------- SSI */

#define SSI(h) BEGIN(h); if (!b->ssi_init) END(-3)

static uint32_t bits(uint32_t value, int length)
{
    return length >= 32 ? value : value & ((1u << length) - 1);
}

int i_PCI3009_InitSSI(uint32_t handle, uint8_t profile, uint8_t position_length, uint8_t turn_length,
                      uint32_t clock, uint8_t counting_mode)
{
    BEGIN(handle);
    if (profile < 1 || profile > 32)
        END(-3);
    if (position_length < 1 || position_length > 31)
        END(-4);
    if (turn_length > 31)
        END(-5);
    if (clock < 252 || clock > 5000000)
        END(-6);
    if (counting_mode > 1)
        END(-7);
    b->ssi_init = 1;
    b->ssi_profile = profile;
    b->ssi_position_length = position_length;
    b->ssi_turn_length = turn_length;
    END(0);
}

/* Raw data only: the whole profile is position bits. */
int i_PCI3009_InitSSIRawData(uint32_t handle, uint8_t profile, uint32_t clock)
{
    BEGIN(handle);
    if (profile < 1 || profile > 32)
        END(-3);
    if (clock < 252 || clock > 5000000)
        END(-4);
    b->ssi_init = 1;
    b->ssi_profile = b->ssi_position_length = profile;
    b->ssi_turn_length = 0;
    END(0);
}

static void ssi_read(struct board *b, int ssi, uint32_t *position, uint32_t *turns)
{
    *position = bits(sig.ssi_position[ssi], b->ssi_position_length);
    *turns = bits(sig.ssi_turns[ssi], b->ssi_turn_length);
}

/* The profile as the encoder sends it: turn bits above position bits, cut to the profile. */
static uint32_t ssi_raw(struct board *b, int ssi)
{
    uint32_t position, turns;
    ssi_read(b, ssi, &position, &turns);
    return bits((uint32_t)((uint64_t)turns << b->ssi_position_length) | position, b->ssi_profile);
}

int i_PCI3009_Read1SSIValue(uint32_t handle, uint8_t ssi, uint32_t *position, uint32_t *turns)
{
    SSI(handle);
    if (ssi > 2)
        END(-4);
    ssi_read(b, ssi, position, turns);
    END(0);
}

int i_PCI3009_ReadAllSSIValue(uint32_t handle, uint32_t *positions, uint32_t *turns)
{
    int n;
    SSI(handle);
    for (n = 0; n < 3; n++)
        ssi_read(b, n, &positions[n], &turns[n]);
    END(0);
}

int i_PCI3009_StartSSIAcquisition(uint32_t handle)
{
    int n;
    SSI(handle);
    for (n = 0; n < 3; n++)
        ssi_read(b, n, &b->ssi_position[n], &b->ssi_turns[n]);
    b->ssi_acquired = 1;
    END(0);
}

/* 1 once an acquisition was made. */
int i_PCI3009_GetSSIAcquisitionStatus(uint32_t handle, uint8_t *status)
{
    SSI(handle);
    *status = (uint8_t)b->ssi_acquired;
    END(0);
}

int i_PCI3009_GetSSIValue(uint32_t handle, uint8_t ssi, uint32_t *position, uint32_t *turns)
{
    SSI(handle);
    if (ssi > 2)
        END(-4);
    if (!b->ssi_acquired)
        END(-5);
    *position = b->ssi_position[ssi];
    *turns = b->ssi_turns[ssi];
    END(0);
}

/* SSI 0-2, or above 3 all three. */
int i_PCI3009_GetSSIRawDataValue(uint32_t handle, uint8_t ssi, uint32_t *values, uint8_t size)
{
    int n;
    SSI(handle);
    if (ssi == 3)
        END(-4);
    if (size < (ssi > 3 ? 3 : 1))
        END(-5);
    for (n = 0; n < 3; n++)
        if (ssi > 3 || ssi == n)
            values[ssi > 3 ? n : 0] = ssi_raw(b, n);
    END(0);
}

int i_PCI3009_Read1SSIRawDataValue(uint32_t handle, uint8_t ssi, uint32_t *values, uint8_t size)
{
    SSI(handle);
    if (ssi > 2)
        END(-4);
    if (size < 1)
        END(-5);
    values[0] = ssi_raw(b, ssi);
    END(0);
}

int i_PCI3009_ReadAllSSIRawDataValue(uint32_t handle, uint32_t *values, uint8_t size)
{
    int n;
    SSI(handle);
    if (size < 3)
        END(-4);
    for (n = 0; n < 3; n++)
        values[n] = ssi_raw(b, n);
    END(0);
}

int i_PCI3009_ReadSSI1DigitalInput(uint32_t handle, uint8_t channel, uint8_t *status)
{
    return read_input(handle, channel, 2, status);
}

int i_PCI3009_ReadSSIAllDigitalInput(uint32_t handle, uint8_t *status)
{
    return read_inputs(handle, 7, status);
}

static int set_ssi_output(uint32_t handle, int level)
{
    BEGIN(handle);
    out_line("ssi-out %d", level);
    END(0);
}

int i_PCI3009_SetSSIDigitalOutputOn(uint32_t handle)
{
    return set_ssi_output(handle, 1);
}

int i_PCI3009_SetSSIDigitalOutputOff(uint32_t handle)
{
    return set_ssi_output(handle, 0);
}

/* ---------------------------------------------------------- digital I/O module */

int i_PCI3009_InitDigitalIO(uint32_t handle, uint8_t a_mode, uint8_t b_mode)
{
    BEGIN(handle);
    if (a_mode > 1)
        END(-2);
    if (b_mode > 1)
        END(-3);
    b->dio_init = 1;
    b->dio_outputs = (uint8_t)((a_mode ? 0x0F : 0) | (b_mode ? 0xF0 : 0));
    b->dio_port &= b->dio_outputs;
    END(0);
}

/* Sets the outputs in mask on (or off): with the memory on the other outputs keep their level,
   with it off they go to 0. */
static int set_dio(uint32_t handle, uint8_t mask, int on, int first_code)
{
    BEGIN(handle);
    if (!b->dio_init)
        END(first_code);
    if (mask & ~b->dio_outputs)
        END(first_code - 1);
    if (!b->dio_memory)
        b->dio_port = 0;
    b->dio_port = (uint8_t)(on ? b->dio_port | mask : b->dio_port & ~mask);
    out_line("dio %X", b->dio_port);
    END(0);
}

int i_PCI3009_SetDigitalIOChlOn(uint32_t handle, uint8_t channel)
{
    return channel > 7 ? (get_board(handle) ? -2 : -1) : set_dio(handle, (uint8_t)(1 << channel), 1, -3);
}

int i_PCI3009_SetDigitalIOChlOff(uint32_t handle, uint8_t channel)
{
    return channel > 7 ? (get_board(handle) ? -2 : -1) : set_dio(handle, (uint8_t)(1 << channel), 0, -3);
}

int i_PCI3009_SetDigitalIOPortOn(uint32_t handle, uint8_t value)
{
    return set_dio(handle, value, 1, -2);
}

int i_PCI3009_SetDigitalIOPortOff(uint32_t handle, uint8_t value)
{
    return set_dio(handle, value, 0, -2);
}

static int set_dio_memory(uint32_t handle, int on)
{
    BEGIN(handle);
    if (!b->dio_init)
        END(-2);
    b->dio_memory = on;
    END(0);
}

int i_PCI3009_SetDigitalIOMemoryOn(uint32_t handle)
{
    return set_dio_memory(handle, 1);
}

int i_PCI3009_SetDigitalIOMemoryOff(uint32_t handle)
{
    return set_dio_memory(handle, 0);
}

/* Output channels read back their level, input channels the digital inputs. */
static uint8_t dio_levels(struct board *b)
{
    return (uint8_t)((b->dio_port & b->dio_outputs) | (sig.di & ~b->dio_outputs & 0xFF));
}

int i_PCI3009_ReadDigitalIOChlValue(uint32_t handle, uint8_t channel, uint8_t *status)
{
    BEGIN(handle);
    if (channel > 7)
        END(-2);
    if (!b->dio_init)
        END(-3);
    *status = (dio_levels(b) >> channel) & 1;
    END(0);
}

int i_PCI3009_ReadDigitalIOPortValue(uint32_t handle, uint8_t *value)
{
    BEGIN(handle);
    if (!b->dio_init)
        END(-2);
    *value = dio_levels(b);
    END(0);
}

/* --------------------------------------------------------------- PLD firmware */

/* Configuring checks only that the firmware file can be read. */
int i_PCI3009_PLFimrwareConfigure(uint32_t handle, const char *path)
{
    FILE *f;
    BEGIN(handle);
    if (!(f = fopen(path, "rb")))
        END(-2);
    fclose(f);
    END(0);
}

int i_PCI3009_PLFimrwareRevision(uint32_t handle, uint32_t *revision)
{
    BEGIN(handle);
    *revision = 0x00010002;
    END(0);
}

int i_PCI3009_PLFimrwareFunctionality(uint32_t handle, uint32_t *functionality)
{
    BEGIN(handle);
    *functionality = 0x5343;
    END(0);
}

/* ---------------------------------------------------- board digital I/O */

static void write_digital_outputs(struct board *b, uint8_t value)
{
    b->digital_outputs = value;
    out_line("do %X", value);
}

int i_PCI3009_DigitalOutputWriteAll(uint32_t handle, uint8_t value)
{
    BEGIN(handle);
    if (value > 15)
        END(-2);
    write_digital_outputs(b, value);
    END(0);
}

int i_PCI3009_DigitalOutputReadAll(uint32_t handle, uint8_t *value)
{
    BEGIN(handle);
    *value = b->digital_outputs;
    END(0);
}

int i_PCI3009_DigitalInputRead1(uint32_t handle, uint8_t channel, uint8_t *status)
{
    return read_input(handle, channel, 3, status);
}

int i_PCI3009_DigitalInputReadAll(uint32_t handle, uint8_t *value)
{
    return read_inputs(handle, 15, value);
}

int i_PCI3009_DigitalInputEnableDisableFilter(uint32_t handle, uint8_t filter, uint32_t time)
{
    BEGIN(handle);
    if (filter > 1)
        END(-2);
    if (time > 0xFFFF)
        END(-3);
    b->filter_enabled = filter;
    b->filter_time = time;
    END(0);
}

/* ------------------------------------------------- timers, counters, watchdogs */

#define TCW_TIMER 0x00004010u
#define TCW_UP_COUNTER 0x000E0000u
#define TCW_DOWN_COUNTER 0x000A0000u
#define TCW_WATCHDOG 0u
#define TCW_SET_LOW 0x00001000u
#define TCW_SET_HIGH 0x00000800u
#define TCW_FLIP_FLOP 0x00002800u

#define TCW(h, n) BEGIN(h); if (n > 2) END(-2); if (!b->tcw[n].init) END(-3)

/* Steps since the enable: time bases (us, ms, s) for a timer or watchdog, pulses for a counter. */
static uint64_t tcw_steps(struct tcw *t, uint64_t now)
{
    static const uint64_t base_ns[] = { 1000, 1000000, 1000000000 };
    if (t->mode == TCW_UP_COUNTER || t->mode == TCW_DOWN_COUNTER)
        return (uint64_t)((double)(now - t->start) * sig.pulses / 1e9);
    return (now - t->start) / base_ns[t->base];
}

static uint32_t tcw_value(struct tcw *t, uint64_t now)
{
    uint64_t steps = tcw_steps(t, now);
    if (!t->enabled)
        return t->mode == TCW_UP_COUNTER ? 0 : t->reload;
    if (t->mode == TCW_UP_COUNTER)
        return (uint32_t)(steps % t->reload);
    if (t->mode == TCW_WATCHDOG)
        return steps >= t->reload ? 0 : (uint32_t)(t->reload - steps);
    return (uint32_t)(t->reload - steps % t->reload);
}

/* Times the count reached 0 since the enable (a watchdog once). */
static uint64_t tcw_zeros(struct tcw *t, uint64_t now)
{
    uint64_t zeros = tcw_steps(t, now) / t->reload;
    return t->mode == TCW_WATCHDOG && zeros > 1 ? 1 : zeros;
}

int i_PCI3009_TmrCptWatInit(uint32_t handle, uint8_t n, uint32_t mode, uint32_t reload, uint8_t base,
                            uint32_t action, uint8_t interrupt)
{
    struct tcw *t;
    BEGIN(handle);
    if (n > 2)
        END(-2);
    if (mode != TCW_TIMER && mode != TCW_UP_COUNTER && mode != TCW_DOWN_COUNTER && mode != TCW_WATCHDOG)
        END(-3);
    if (reload < 1 || reload > 65535)
        END(-4);
    if (base > 2)
        END(-5);
    if (action != TCW_SET_LOW && action != TCW_SET_HIGH && action != TCW_FLIP_FLOP)
        END(-6);
    if (interrupt > 1)
        END(-7);
    if (interrupt && !b->routine)
        END(-8);
    t = &b->tcw[n];
    t->init = 1;
    t->enabled = 0;
    t->mode = mode;
    t->reload = reload;
    t->base = base;
    t->action = action;
    t->interrupt = interrupt;
    END(0);
}

static void tcw_start(struct tcw *t)
{
    t->start = now_ns();
    t->zeros = 0;
    t->trigger = 0;
}

int i_PCI3009_TmrCptWatEnable(uint32_t handle, uint8_t n)
{
    TCW(handle, n);
    b->tcw[n].enabled = 1;
    tcw_start(&b->tcw[n]);
    END(0);
}

int i_PCI3009_TmrCptWatDisable(uint32_t handle, uint8_t n)
{
    TCW(handle, n);
    b->tcw[n].enabled = 0;
    END(0);
}

/* Reloads the count: a watchdog that has not elapsed starts again. */
int i_PCI3009_TmrCptWatTrigger(uint32_t handle, uint8_t n)
{
    TCW(handle, n);
    if (!b->tcw[n].enabled)
        END(-4);
    tcw_start(&b->tcw[n]);
    END(0);
}

int i_PCI3009_TmrCptWatGetStatus(uint32_t handle, uint8_t n, uint32_t *value, uint8_t *down,
                                 uint8_t *trigger, uint8_t *output)
{
    struct tcw *t;
    uint64_t now = now_ns();
    TCW(handle, n);
    t = &b->tcw[n];
    *value = tcw_value(t, now);
    *down = t->enabled && t->mode != TCW_UP_COUNTER && !(t->mode == TCW_WATCHDOG && *value == 0);
    *trigger = t->trigger;
    *output = t->output;
    END(0);
}

/* Each 0 applies the output action and raises the event; a watchdog sets its trigger status, and
   watchdog 2 clears the board's digital outputs. */
static void tick_timers(struct board *b, uint64_t now)
{
    int n;
    uint64_t zeros, k;
    for (n = 0; n < 3; n++) {
        struct tcw *t = &b->tcw[n];
        uint8_t output;
        if (!t->enabled || (zeros = tcw_zeros(t, now)) == t->zeros)
            continue;
        output = t->action == TCW_SET_LOW ? 0 : t->action == TCW_SET_HIGH ? 1
                 : (uint8_t)(t->output ^ ((zeros - t->zeros) & 1));
        if (output != t->output)
            out_line("tcw %d output %u", n, output);
        t->output = output;
        for (k = t->zeros; t->interrupt && k < zeros && k < t->zeros + 16; k++)
            raise_value(b, 4, 1u << (3 * n), (uint32_t)n);
        t->zeros = zeros;
        if (t->mode == TCW_WATCHDOG) {
            t->trigger = 1;
            if (n == 2)
                write_digital_outputs(b, 0);
        }
    }
}

/* ------------------------------------------------------------------ worker */

static void tick_board(struct board *b, uint64_t now)
{
    tick_analog_inputs(b, now);
    tick_sequence(b, now);
    tick_counter(b, now);
    tick_chrono(b, now);
    tick_timers(b, now);
}
