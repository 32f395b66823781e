/*
 * Stand-in for the tyre-pressure sensor box, a device this machine lacks. It opens a
 * pseudo-terminal, links its slave side at the path given on the command line, and answers each
 * M5e frame (FF len cmd data.. crcHi crcLo) with FF len cmd 00 00 data.. crcHi crcLo: status OK
 * and a reply of the length that the program reads. What a Set command stores is what the paired
 * Get returns. A start-mode command (50 simple, 51 advanced) is followed by a streamed frame of
 * that mode for each selected corner every 300 ms until the next command but a corner select (53).
 *
 * usage: boxsim /path/of/link
 */
#define _GNU_SOURCE
#include <fcntl.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/select.h>
#include <termios.h>
#include <unistd.h>

static int master;
static const char *link_path;

/* the stored reply of each Get command */
static unsigned char store[256][16];
static int store_len[256];

/* the sensors stored in the box: id, set, corner, mode, system type */
struct sensor { unsigned id; unsigned char set, corner, mode, type; };
static struct sensor sensors[16] = {
    { 101, 1, 0, 2, 1 }, { 102, 1, 1, 2, 1 }, { 103, 1, 2, 2, 1 }, { 104, 1, 3, 2, 1 },
};
static int sensor_count = 4;

static int streaming;          /* 0, 0x50 or 0x51 */
static int selected = 0xFF;    /* streamed corner, FF for all */
static unsigned tick;

static unsigned short crc16(const unsigned char *p, int n)
{
    unsigned short crc = 0xFFFF;
    while (n--) {
        crc ^= (unsigned short)(*p++ << 8);
        for (int b = 0; b < 8; b++)
            crc = (crc & 0x8000) ? (unsigned short)((crc << 1) ^ 0x1021) : (unsigned short)(crc << 1);
    }
    return crc;
}

static void put16(unsigned char *p, unsigned v) { p[0] = v >> 8; p[1] = v; }
static void put32(unsigned char *p, unsigned v) { put16(p, v >> 16); put16(p + 2, v); }

static void reply(unsigned char cmd, unsigned short status, const unsigned char *data, int len)
{
    unsigned char f[300];
    f[0] = 0xFF; f[1] = len; f[2] = cmd; put16(f + 3, status);
    if (len) memcpy(f + 5, data, len);
    put16(f + 5 + len, crc16(f + 1, len + 4));
    if (write(master, f, len + 7) < 0)
        perror("write");
}

static void set_get(unsigned char get, const unsigned char *data, int len)
{
    memcpy(store[get], data, len);
    store_len[get] = len;
}

static void measurement(int corner)
{
    unsigned char d[62];
    int t = tick % 20;
    memset(d, 0, sizeof d);
    d[0] = corner;
    put16(d + 1, sensors[corner % 4].id);
    if (streaming == 0x50) {
        put16(d + 3, 2200 + corner * 50 + t * 5);   /* pressure, mbar */
        put16(d + 5, 2500 + corner * 100 + t * 10); /* temperature, 1/100 C */
        put16(d + 7, 80 + t);                       /* RFID strength */
        put16(d + 9, 40 + corner * 10 + t);         /* SAW strength */
        put16(d + 11, t % 4 == 3 ? 1 : 0);          /* status */
        put16(d + 13, t);                           /* interference */
        reply(0x50, 0, d, 15);
    } else {
        for (int i = 0; i < 6; i++)
            put16(d + 3 + 2 * i, 1000 + 100 * i + t * 10); /* magnitudes */
        for (int i = 0; i < 6; i++)
            put16(d + 15 + 2 * i, 10 + i + t);             /* indexes, standard deviations */
        put32(d + 27, 12000 + t);                          /* Fp */
        put32(d + 31, 13000 + t);                          /* Ft */
        for (int i = 0; i < 3; i++)
            put32(d + 35 + 4 * i, 33000000 + 1000 * i + t); /* SAW frequencies above 400 MHz */
        put32(d + 47, 868000000);                          /* RFID frequency */
        put16(d + 51, 70 + t);                             /* RSSI */
        put16(d + 53, 2200 + corner * 50 + t * 5);         /* pressure */
        put16(d + 55, 2500 + corner * 100 + t * 10);       /* temperature */
        put16(d + 57, 90 + t % 10);                        /* quality */
        put16(d + 59, 0);                                  /* status */
        reply(0x51, 0, d, 62);
    }
}

static void command(unsigned char cmd, const unsigned char *d, int len)
{
    unsigned char r[16];
    memset(r, 0, sizeof r);
    if (cmd != 0x53)
        streaming = 0;

    switch (cmd) {
    case 0x50: case 0x51:
        streaming = cmd;
        measurement(selected == 0xFF ? 0 : selected);
        return;
    case 0x53:
        selected = len ? d[0] : 0xFF;
        break;
    case 0x61: {                        /* stored sensor by index */
        int i = len >= 2 ? (d[0] << 8 | d[1]) : 0;
        if (i >= sensor_count) {
            reply(cmd, 0x0105, NULL, 0);
            return;
        }
        r[1] = sensors[i].mode; r[2] = sensors[i].set; r[3] = sensors[i].corner; r[4] = sensors[i].type;
        put32(r + 5, sensors[i].id);
        reply(cmd, 0, r, 9);
        return;
    }
    case 0x62:
        put16(r + 1, sensor_count);
        reply(cmd, 0, r, 3);
        return;
    case 0x63:                          /* delete: 1 all, 0 by ID, 2 by set and corner */
        for (int i = sensor_count - 1; i >= 0 && len >= 5; i--) {
            unsigned id = (unsigned)d[1] << 24 | d[2] << 16 | d[3] << 8 | d[4];
            if (d[0] == 1 || (d[0] == 0 && sensors[i].id == id) ||
                (d[0] == 2 && sensors[i].set == d[1] && sensors[i].corner == d[2])) {
                memmove(&sensors[i], &sensors[i + 1], (sensor_count - i - 1) * sizeof sensors[0]);
                sensor_count--;
            }
        }
        break;
    default:
        /* a Set command (even) stores what its Get (the next command) returns */
        if ((cmd >= 0x20 && cmd <= 0x38 && cmd % 2 == 0) || cmd == 0x80) {
            set_get(cmd + 1, d, len);
            break;
        }
        if (store_len[cmd]) {
            reply(cmd, 0, store[cmd], store_len[cmd]);
            return;
        }
    }
    reply(cmd, 0, NULL, 0);
}

static void cleanup(int sig)
{
    (void)sig;
    unlink(link_path);
    _exit(0);
}

int main(int argc, char **argv)
{
    static const unsigned char info[11] = { 0, 1, 0x10, 2, 0x05, 1, 0x02, 3, 0x01, 0, 1 };
    static const unsigned char box_id[3] = { 0, 0x12, 0x34 };
    static const unsigned char can_ids[13] = { 0x07, 1, 0, 1, 1, 1, 2, 1, 3, 1, 0x10, 1, 0x20 };
    static const unsigned char sensor_ids[9] = { 0, 0, 101, 0, 102, 0, 103, 0, 104 };
    static const unsigned char hold[5] = { 0, 0x08, 0x98, 0x09, 0xC4 };
    static const unsigned char atm[3] = { 0, 0x03, 0xF5 };
    static const unsigned char thres[3] = { 0, 0, 5 };
    static const unsigned char baud[3] = { 0, 3, 4 };
    static const unsigned char set_no[3] = { 1, 0, 0 };
    static const unsigned char power[1] = { 10 };
    unsigned char buf[512];
    int have = 0;

    if (argc != 2) {
        fprintf(stderr, "usage: %s /path/of/link\n", argv[0]);
        return 2;
    }
    link_path = argv[1];

    set_get(0x10, info, sizeof info);
    set_get(0x11, box_id, sizeof box_id);
    set_get(0x21, can_ids, sizeof can_ids);
    set_get(0x23, sensor_ids, sizeof sensor_ids);
    set_get(0x35, hold, sizeof hold);
    set_get(0x31, atm, sizeof atm);
    set_get(0x33, thres, sizeof thres);
    set_get(0x37, baud, sizeof baud);
    set_get(0x39, set_no, sizeof set_no);
    set_get(0x81, power, sizeof power);

    master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) || unlockpt(master)) {
        perror("posix_openpt");
        return 1;
    }
    /* the slave stays open here too, raw, so the line lives while the program reopens it */
    int slave = open(ptsname(master), O_RDWR | O_NOCTTY);
    struct termios tio;
    tcgetattr(slave, &tio);
    cfmakeraw(&tio);
    tcsetattr(slave, TCSANOW, &tio);

    unlink(link_path);
    if (symlink(ptsname(master), link_path)) {
        perror("symlink");
        return 1;
    }
    signal(SIGTERM, cleanup);
    signal(SIGINT, cleanup);
    printf("box on %s (%s)\n", link_path, ptsname(master));
    fflush(stdout);

    for (;;) {
        fd_set fds;
        struct timeval tv = { 0, 300000 };
        FD_ZERO(&fds);
        FD_SET(master, &fds);
        if (select(master + 1, &fds, NULL, NULL, &tv) == 0) {
            if (streaming) {
                tick++;
                for (int c = 0; c < 4; c++)
                    if (selected == 0xFF || selected == c)
                        measurement(c);
            }
            continue;
        }
        int n = read(master, buf + have, sizeof buf - have);
        if (n <= 0)
            continue;
        have += n;

        /* take whole frames off the front; drop bytes before a header and frames whose CRC fails */
        for (;;) {
            int start = 0;
            while (start < have && buf[start] != 0xFF)
                start++;
            memmove(buf, buf + start, have - start);
            have -= start;
            if (have < 2 || have < buf[1] + 5)
                break;
            int len = buf[1], size = len + 5;
            if (crc16(buf + 1, len + 2) == (buf[len + 3] << 8 | buf[len + 4]))
                command(buf[2], buf + 3, len);
            memmove(buf, buf + size, have - size);
            have -= size;
        }
    }
}
