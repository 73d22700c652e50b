/* Stand-in for nsetup.dll, the installer's native helper (not in the repository), built by 016's build with gcc
 * as libnsetup.so and mapped from "nsetup.dll" by msetup.exe.config's dllmap. Only the two exports msetup calls:
 *   IS_GetIISVersion()  - the IIS major version; here the environment variable NSETUP_IIS_VERSION (0: no IIS).
 *   IS_InstallCommunityControls(cmdLine, cb) - runs the command line, hands its process id to cb (when given),
 *       and returns when the process ends: 0 when it exited with 0, else -2 (msetup's "failed to add control").
 *       As on Windows, the program the line names may be a .NET program (.exe): here that runs through mono. */
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <sys/wait.h>

typedef int (*ExecCommandCallback)(int processId);

int IS_GetIISVersion(void)
{
    const char *v = getenv("NSETUP_IIS_VERSION");
    return v ? atoi(v) : 0;
}

/* Splits a Windows command line: blanks part arguments, double quotes group them. */
static int split(char *line, char **argv, int max)
{
    int argc = 0;
    char *out = line;
    while (*line && argc < max - 1) {
        while (*line == ' ' || *line == '\t') line++;
        if (!*line) break;
        argv[argc++] = out;
        int quoted = 0;
        for (; *line && (quoted || (*line != ' ' && *line != '\t')); line++) {
            if (*line == '"') quoted = !quoted;
            else *out++ = *line;
        }
        if (*line) line++;
        *out++ = '\0';
    }
    argv[argc] = NULL;
    return argc;
}

int IS_InstallCommunityControls(const char *cmdLine, ExecCommandCallback cb)
{
    char *line = strdup(cmdLine);
    char *argv[66];
    int argc = split(line, argv + 1, 65);
    if (argc == 0) { free(line); return -2; }
    char **run = argv + 1;
    size_t n = strlen(run[0]);
    if (n > 4 && strcasecmp(run[0] + n - 4, ".exe") == 0) {
        argv[0] = "mono";
        run = argv;
    }
    pid_t pid = fork();
    if (pid == 0) {
        execvp(run[0], run);
        _exit(127);
    }
    free(line);
    if (pid < 0) return -2;
    if (cb) cb((int)pid);
    int status = 0;
    if (waitpid(pid, &status, 0) < 0) return -2;
    return WIFEXITED(status) && WEXITSTATUS(status) == 0 ? 0 : -2;
}
