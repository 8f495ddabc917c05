/* Stand-in for Windows' power API (user32.dll and powrprof.dll), built into libuser32.so and
 * libpowrprof.so: each call is written with its arguments as a line to the file that
 * POWER_STUB_LOG names, or to standard output, and succeeds. Nothing is shut down. */
#include <stdio.h>
#include <stdlib.h>

static int record(const char *line, unsigned a, unsigned b, unsigned c)
{
    const char *path = getenv("POWER_STUB_LOG");
    FILE *out = path ? fopen(path, "a") : stdout;
    if (!out)
        return 0;
    fprintf(out, line, a, b, c);
    fputc('\n', out);
    if (path)
        fclose(out);
    else
        fflush(out);
    return 1;
}

int ExitWindowsEx(unsigned flags, unsigned reason) { return record("ExitWindowsEx(%u, %u)", flags, reason, 0); }

int LockWorkStation(void) { return record("LockWorkStation()", 0, 0, 0); }

int SetSuspendState(int hibernate, int force, int disable_wake)
{
    return record("SetSuspendState(%u, %u, %u)", hibernate != 0, force != 0, disable_wake != 0);
}
