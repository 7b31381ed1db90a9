/* Stand-in for winmm.dll's MCI command strings (mciSendString), which mono does not have: the
 * waveaudio recorder OkuLink's VoiceRecorder drives. "open new type waveaudio alias A", "set A
 * channels .. samplespersec .. bitspersample ..", "record A", "stop A", "save A \"file\"" (a PCM WAV
 * as long as the recording ran, from a stand-in microphone: a 440 Hz tone), "close A". Returns 0,
 * or a non-zero error (the stand-in's own numbers) for an unknown device or command. */
#include <math.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define MCIERR_UNRECOGNIZED_COMMAND 1
#define MCIERR_INVALID_DEVICE_NAME 2
#define MCIERR_FILE_NOT_SAVED 3
#define MCIERR_DEVICE_OPEN 4

static struct {
    char alias[64];
    int open, recording;
    int channels, rate, bits;
    double start, seconds;
} dev = { "", 0, 0, 1, 11025, 8, 0, 0 };

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

static void put32(FILE *f, unsigned v) { fputc(v, f); fputc(v >> 8, f); fputc(v >> 16, f); fputc(v >> 24, f); }
static void put16(FILE *f, unsigned v) { fputc(v, f); fputc(v >> 8, f); }

static int save(const char *path)
{
    FILE *f = fopen(path, "wb");
    if (!f) return MCIERR_FILE_NOT_SAVED;
    unsigned frames = (unsigned)(dev.seconds * dev.rate), align = dev.channels * dev.bits / 8;
    unsigned size = frames * align;
    fwrite("RIFF", 1, 4, f); put32(f, 36 + size); fwrite("WAVEfmt ", 1, 8, f);
    put32(f, 16); put16(f, 1); put16(f, dev.channels); put32(f, dev.rate);
    put32(f, dev.rate * align); put16(f, align); put16(f, dev.bits);
    fwrite("data", 1, 4, f); put32(f, size);
    for (unsigned i = 0; i < frames; i++) {
        double v = 0.25 * sin(2 * M_PI * 440.0 * i / dev.rate);
        for (int c = 0; c < dev.channels; c++) {
            if (dev.bits == 16) put16(f, (unsigned)(short)(v * 32767));
            else fputc((int)(128 + v * 127), f);
        }
    }
    return fclose(f) == 0 ? 0 : MCIERR_FILE_NOT_SAVED;
}

int mciSendString(const char *command, char *ret, unsigned retLen, void *callback)
{
    char verb[32] = "", name[64] = "", rest[512] = "";
    if (ret && retLen) ret[0] = 0;
    if (sscanf(command, "%31s %63s %511[^\n]", verb, name, rest) < 2) return MCIERR_UNRECOGNIZED_COMMAND;
    if (!strcasecmp(verb, "open")) {
        char type[32], alias[64];
        if (strcasecmp(name, "new") || sscanf(rest, "type %31s alias %63s", type, alias) != 2 || strcasecmp(type, "waveaudio"))
            return MCIERR_UNRECOGNIZED_COMMAND;
        if (dev.open) return MCIERR_DEVICE_OPEN;
        snprintf(dev.alias, sizeof dev.alias, "%s", alias);
        dev.open = 1; dev.recording = 0; dev.seconds = 0;
        dev.channels = 1; dev.rate = 11025; dev.bits = 8;
        return 0;
    }
    if (!dev.open || strcasecmp(name, dev.alias)) return MCIERR_INVALID_DEVICE_NAME;
    if (!strcasecmp(verb, "set")) {
        char key[32]; int value, n; const char *p = rest;
        while (sscanf(p, "%31s %d%n", key, &value, &n) == 2) {
            if (!strcasecmp(key, "channels")) dev.channels = value;
            else if (!strcasecmp(key, "samplespersec")) dev.rate = value;
            else if (!strcasecmp(key, "bitspersample")) dev.bits = value;
            p += n;
        }
        return 0;
    }
    if (!strcasecmp(verb, "record")) { dev.recording = 1; dev.start = now(); return 0; }
    if (!strcasecmp(verb, "stop")) {
        if (dev.recording) dev.seconds += now() - dev.start;
        dev.recording = 0;
        return 0;
    }
    if (!strcasecmp(verb, "save")) {
        char path[512];
        if (sscanf(rest, "\"%511[^\"]\"", path) != 1 && sscanf(rest, "%511s", path) != 1) return MCIERR_FILE_NOT_SAVED;
        return save(path);
    }
    if (!strcasecmp(verb, "close")) { dev.open = 0; dev.alias[0] = 0; return 0; }
    return MCIERR_UNRECOGNIZED_COMMAND;
}
