/* Stand-in for the kernel32.dll exports VELTELIX.Base (011) calls on its jobs' paths under Mono on Linux,
 * where there is no kernel32. Built by 011's build with gcc as libveltelixbase-kernel32.so and mapped from
 * "kernel32.dll" by VELTELIX.Base.dll.config's dllmap; other kernel32 exports stay missing (shared memory and
 * child processes need Windows). Errors are left in errno, which Mono reads as the last Win32 error.
 *   GetCurrentProcessId()                 - the process id (getpid).
 *   ProcessIdToSessionId(pid, *session)   - the session of a process: here its Unix session id (getsid);
 *                                           returns 0 (FALSE) when the process does not exist.
 * Events, named pipes and I/O completion ports of this process (the IPC channels' path, PipeChannel/PipeClient):
 *   CreateEventW, SetEvent, WaitForMultipleObjects, CloseHandle - events in this process (names are not shared
 *     with other processes).
 *   CreateNamedPipe, ConnectNamedPipe, CreateFileW, WaitNamedPipeW, ReadFile, WriteFile - a pipe \\.\pipe\NAME is
 *     the abstract Unix socket "veltelix-pipe-UID/NAME" (one listening socket for all instances of a name in the
 *     process that creates it), so that other processes reach it. Overlapped calls run on a thread of their own and post
 *     their completion to the port the pipe is associated with.
 *   CreateIoCompletionPort, PostQueuedCompletionStatus, GetQueuedCompletionStatus - a completion queue.
 * The memory and modules of this process (DumpFile, DiagnosticTools.CaptureDump):
 *   GetCurrentProcess - the pseudo handle -1, the only process handle these calls take.
 *   VirtualQueryEx - the regions of /proc/self/maps (gaps as free regions): committed unless "---", protection
 *     from rwx, file mappings as image memory whose allocation base is the first mapping of the file.
 *   ReadProcessMemory - process_vm_readv.
 *   LoadLibraryW, GetProcAddress - "kernel32.dll" is this library; other names go to dlopen/dlsym.
 *   EnumProcessModulesEx, GetModuleFileNameExW - the mapped files of the process: base (first mapping), path. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <strings.h>
#include <sys/uio.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <stddef.h>
#include <sys/types.h>
#include <sys/un.h>
#include <time.h>
#include <unistd.h>

#define INVALID_HANDLE ((void *)(intptr_t)-1)
#define HANDLE_BASE 0x10000
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_BROKEN_PIPE 109
#define ERROR_FILENAME_EXCED_RANGE 206
#define ERROR_PIPE_BUSY 231
#define WAIT_TIMEOUT 258
#define ERROR_PIPE_CONNECTED 535
#define ERROR_PARTIAL_COPY 299
#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127
#define ERROR_OPERATION_ABORTED 995
#define ERROR_IO_PENDING 997
#define FILE_FLAG_OVERLAPPED 0x40000000u

int GetCurrentProcessId(void)
{
    return (int)getpid();
}

int ProcessIdToSessionId(int processId, int *sessionId)
{
    pid_t sid = getsid((pid_t)processId);
    if (sid < 0 || sessionId == 0)
        return 0;
    *sessionId = (int)sid;
    return 1;
}

enum kind { EVENT = 1, PORT, PIPE };

struct packet { struct packet *next; int ok, error, bytes; void *key, *overlapped; };

struct listener { struct listener *next; char path[108]; int fd, instances; };

struct object {
    int kind, closed, refs;          /* refs: the handle itself and each pending overlapped call */
    int manual, signaled;            /* EVENT */
    struct packet *first, *last;     /* PORT */
    int fd, overlapped, wake[2];     /* PIPE: connected socket (-1 before), wake pipe of pending calls */
    struct listener *listener;       /* PIPE, server end */
    struct object *port; void *key;  /* PIPE, associated completion port */
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static struct object **objects;
static int count, capacity;
static struct listener *listeners;

static void *fail(int error, void *result) { errno = error; return result; }
static int failed(int error) { errno = error; return 0; }

static void *add_object(struct object *o)   /* with the lock held */
{
    if (count == capacity) {
        capacity = capacity ? capacity * 2 : 64;
        objects = realloc(objects, capacity * sizeof *objects);
    }
    o->refs = 1;
    objects[count] = o;
    return (void *)(intptr_t)(HANDLE_BASE + count++);
}

static struct object *find(void *handle, int kind)   /* with the lock held */
{
    intptr_t i = (intptr_t)handle - HANDLE_BASE;
    if (i < 0 || i >= count || objects[i] == 0 || objects[i]->closed || (kind && objects[i]->kind != kind))
        return 0;
    return objects[i];
}

static void release(struct object *o)   /* with the lock held */
{
    struct packet *p;
    if (--o->refs > 0)
        return;
    while ((p = o->first) != 0) { o->first = p->next; free(p); }
    if (o->kind == PIPE) {
        if (o->port) release(o->port);
        if (o->fd >= 0) close(o->fd);
        close(o->wake[0]);
        close(o->wake[1]);
    }
    free(o);
}

static void post(struct object *port, int ok, int error, int bytes, void *key, void *overlapped)   /* lock held */
{
    struct packet *p = calloc(1, sizeof *p);
    p->ok = ok; p->error = error; p->bytes = bytes; p->key = key; p->overlapped = overlapped;
    if (port->last) port->last->next = p; else port->first = p;
    port->last = p;
    pthread_cond_broadcast(&changed);
}

static void deadline_after(struct timespec *t, int milliseconds)
{
    clock_gettime(CLOCK_REALTIME, t);
    t->tv_sec += milliseconds / 1000;
    t->tv_nsec += (long)(milliseconds % 1000) * 1000000;
    if (t->tv_nsec >= 1000000000) { t->tv_sec++; t->tv_nsec -= 1000000000; }
}

/* ---- events ---- */

void *CreateEventW(void *attributes, int manualReset, int initialState, const uint16_t *name)
{
    struct object *o = calloc(1, sizeof *o);
    void *handle;
    o->kind = EVENT; o->manual = manualReset; o->signaled = initialState;
    pthread_mutex_lock(&lock);
    handle = add_object(o);
    pthread_mutex_unlock(&lock);
    return handle;
}

int SetEvent(void *handle)
{
    struct object *o;
    pthread_mutex_lock(&lock);
    o = find(handle, EVENT);
    if (o) { o->signaled = 1; pthread_cond_broadcast(&changed); }
    pthread_mutex_unlock(&lock);
    return o ? 1 : failed(ERROR_INVALID_HANDLE);
}

int WaitForMultipleObjects(int n, void **handles, int waitAll, int milliseconds)
{
    struct timespec deadline;
    int i, ready, result = -1;
    if (milliseconds >= 0) deadline_after(&deadline, milliseconds);
    pthread_mutex_lock(&lock);
    while (result == -1) {
        for (i = 0, ready = 0; i < n && find(handles[i], EVENT); i++)
            if (find(handles[i], EVENT)->signaled && ready++ == 0 && !waitAll)
                result = i;
        if (i < n) {
            pthread_mutex_unlock(&lock);
            errno = ERROR_INVALID_HANDLE;
            return -1;   /* WAIT_FAILED */
        }
        if (waitAll && ready == n)
            result = 0;
        if (result >= 0) {   /* an auto-reset event is reset by the wait it ends */
            for (i = waitAll ? 0 : result; i < (waitAll ? n : result + 1); i++)
                if (!find(handles[i], EVENT)->manual) find(handles[i], EVENT)->signaled = 0;
        } else if (milliseconds < 0) {
            pthread_cond_wait(&changed, &lock);
        } else if (pthread_cond_timedwait(&changed, &lock, &deadline) == ETIMEDOUT) {
            result = WAIT_TIMEOUT;
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* ---- completion ports ---- */

void *CreateIoCompletionPort(void *file, void *existingPort, void *key, unsigned threads)
{
    struct object *o, *port;
    void *handle = existingPort;
    pthread_mutex_lock(&lock);
    port = existingPort ? find(existingPort, PORT) : 0;
    if (existingPort && !port) { pthread_mutex_unlock(&lock); return fail(ERROR_INVALID_HANDLE, 0); }
    if (!port) {
        port = calloc(1, sizeof *port);
        port->kind = PORT;
        handle = add_object(port);
    }
    if (file != INVALID_HANDLE) {
        o = find(file, PIPE);
        if (!o) { pthread_mutex_unlock(&lock); return fail(ERROR_INVALID_HANDLE, 0); }
        o->port = port; o->key = key;
        port->refs++;
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

int PostQueuedCompletionStatus(void *handle, int bytes, void *key, void *overlapped)
{
    struct object *port;
    pthread_mutex_lock(&lock);
    port = find(handle, PORT);
    if (port) post(port, 1, 0, bytes, key, overlapped);
    pthread_mutex_unlock(&lock);
    return port ? 1 : failed(ERROR_INVALID_HANDLE);
}

int GetQueuedCompletionStatus(void *handle, int *bytes, void **key, void **overlapped, int milliseconds)
{
    struct timespec deadline;
    struct object *port;
    struct packet *p = 0;
    int error = 0, ok = 0;
    if (milliseconds >= 0) deadline_after(&deadline, milliseconds);
    *bytes = 0; *key = 0; *overlapped = 0;
    pthread_mutex_lock(&lock);
    while (!p && !error) {
        port = find(handle, PORT);
        if (!port) error = ERROR_INVALID_HANDLE;
        else if ((p = port->first) != 0) { port->first = p->next; if (!p->next) port->last = 0; }
        else if (milliseconds < 0) pthread_cond_wait(&changed, &lock);
        else if (pthread_cond_timedwait(&changed, &lock, &deadline) == ETIMEDOUT) error = WAIT_TIMEOUT;
    }
    pthread_mutex_unlock(&lock);
    if (p) {
        *bytes = p->bytes; *key = p->key; *overlapped = p->overlapped;
        ok = p->ok; error = p->error;
        free(p);
    }
    errno = error;
    return ok;
}

/* ---- named pipes ---- */

/* \\.\pipe\NAME is the abstract Unix socket "veltelix-pipe-UID/NAME": no file, it goes with its process. */
static int socket_address(const char *name, struct sockaddr_un *address, socklen_t *length)
{
    int n;
    if (strncmp(name, "\\\\.\\pipe\\", 9) != 0)
        return ERROR_NOT_SUPPORTED;
    memset(address, 0, sizeof *address);
    address->sun_family = AF_UNIX;
    n = snprintf(address->sun_path + 1, sizeof address->sun_path - 1, "veltelix-pipe-%d/%s", (int)getuid(), name + 9);
    if (n >= (int)sizeof address->sun_path - 1)
        return ERROR_FILENAME_EXCED_RANGE;
    *length = offsetof(struct sockaddr_un, sun_path) + 1 + n;
    return 0;
}

/* Whether a socket listens on the abstract name: /proc/net/unix lists it as "@name" with the flag 00010000. */
static int listening(const char *path)
{
    char line[512], name[300];
    unsigned flags;
    int found = 0;
    FILE *sockets = fopen("/proc/net/unix", "r");
    while (!found && sockets && fgets(line, sizeof line, sockets))
        found = sscanf(line, "%*s %*s %*s %x %*s %*s %*s %299s", &flags, name) == 2 && (flags & 0x10000) && name[0] == '@' && strcmp(name + 1, path) == 0;
    if (sockets)
        fclose(sockets);
    return found;
}

static char *utf8(const uint16_t *text)   /* UTF-16 (BMP) to UTF-8 */
{
    size_t n = 0, i;
    char *result, *p;
    while (text[n]) n++;
    result = p = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        unsigned c = text[i];
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    return result;
}

static void *new_pipe(int fd, int overlapped, struct listener *listener)
{
    struct object *o = calloc(1, sizeof *o);
    void *handle;
    o->kind = PIPE; o->fd = fd; o->overlapped = overlapped; o->listener = listener;
    if (pipe(o->wake) != 0) { free(o); return fail(ERROR_INVALID_PARAMETER, INVALID_HANDLE); }
    pthread_mutex_lock(&lock);
    handle = add_object(o);
    pthread_mutex_unlock(&lock);
    return handle;
}

/* Server end of a pipe (ANSI name, as NativeMethods2 declares it). */
void *CreateNamedPipe(const char *name, int openMode, int pipeMode, int maxInstances, unsigned outSize, unsigned inSize, unsigned timeout, void *attributes)
{
    struct sockaddr_un address;
    socklen_t length;
    struct listener *l;
    int error = socket_address(name, &address, &length);
    if (error)
        return fail(error, INVALID_HANDLE);
    pthread_mutex_lock(&lock);
    for (l = listeners; l && strcmp(l->path, address.sun_path + 1) != 0; l = l->next) ;
    if (!l) {
        int fd = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC | SOCK_NONBLOCK, 0);
        if (bind(fd, (struct sockaddr *)&address, length) != 0 || listen(fd, 64) != 0) {
            error = errno == EADDRINUSE ? ERROR_PIPE_BUSY : ERROR_INVALID_PARAMETER;   /* another process serves it */
            close(fd);
            pthread_mutex_unlock(&lock);
            return fail(error, INVALID_HANDLE);
        }
        l = calloc(1, sizeof *l);
        strcpy(l->path, address.sun_path + 1);
        l->fd = fd; l->next = listeners; listeners = l;
    }
    l->instances++;
    pthread_mutex_unlock(&lock);
    return new_pipe(-1, (openMode & FILE_FLAG_OVERLAPPED) != 0, l);
}

/* Client end of a pipe; other file names are not supported. */
void *CreateFileW(const uint16_t *fileName, unsigned access, unsigned share, void *attributes, unsigned disposition, unsigned flags, void *templateFile)
{
    struct sockaddr_un address;
    socklen_t length;
    char *name = utf8(fileName);
    int error = socket_address(name, &address, &length), fd;
    free(name);
    if (error)
        return fail(error, INVALID_HANDLE);
    fd = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0);
    if (connect(fd, (struct sockaddr *)&address, length) != 0) {
        close(fd);
        return fail(ERROR_FILE_NOT_FOUND, INVALID_HANDLE);
    }
    return new_pipe(fd, (flags & FILE_FLAG_OVERLAPPED) != 0, 0);
}

/* A pipe of that name exists: its instances take any number of clients (the socket's backlog). */
int WaitNamedPipeW(const uint16_t *pipeName, int timeout)
{
    struct sockaddr_un address;
    socklen_t length;
    char *name = utf8(pipeName);
    int error = socket_address(name, &address, &length);
    free(name);
    if (!error && !listening(address.sun_path + 1))
        error = ERROR_FILE_NOT_FOUND;
    return error ? failed(error) : 1;
}

enum operation { ACCEPT, READ, WRITE };

struct call { enum operation operation; struct object *pipe; char *buffer; int size; void *overlapped; };

/* Runs one call on the pipe, waiting for it (or for the pipe to be closed); returns bytes or -error. */
static int perform(struct call *c)
{
    struct object *o = c->pipe;
    int done = 0;
    for (;;) {
        struct pollfd wait[2] = { { c->operation == ACCEPT ? o->listener->fd : o->fd, c->operation == WRITE ? POLLOUT : POLLIN, 0 }, { o->wake[0], POLLIN, 0 } };
        int n;
        if (o->closed) return -ERROR_OPERATION_ABORTED;
        if (poll(wait, 2, -1) < 0) { if (errno == EINTR) continue; return -ERROR_BROKEN_PIPE; }
        if (o->closed) return -ERROR_OPERATION_ABORTED;
        if (c->operation == ACCEPT) {
            int fd = accept4(o->listener->fd, 0, 0, SOCK_CLOEXEC);
            if (fd < 0) continue;   /* taken by another instance */
            o->fd = fd;
            return 0;
        }
        n = c->operation == READ ? (int)recv(o->fd, c->buffer, c->size, MSG_DONTWAIT) : (int)send(o->fd, c->buffer + done, c->size - done, MSG_DONTWAIT | MSG_NOSIGNAL);
        if (n < 0 && (errno == EAGAIN || errno == EINTR)) continue;
        if (n <= 0) return -ERROR_BROKEN_PIPE;
        if (c->operation == READ) return n;
        done += n;
        if (done == c->size) return done;
    }
}

static void *run_overlapped(void *state)
{
    struct call *c = state;
    int result = perform(c);
    pthread_mutex_lock(&lock);
    if (c->pipe->port)
        post(c->pipe->port, result >= 0, result < 0 ? -result : 0, result > 0 ? result : 0, c->pipe->key, c->overlapped);
    release(c->pipe);
    pthread_mutex_unlock(&lock);
    free(c);
    return 0;
}

/* An overlapped call on a pipe associated with a port completes there; other calls wait here. */
static int start(void *handle, enum operation operation, void *buffer, int size, int *transferred, void *overlapped)
{
    struct call *c;
    struct object *o;
    pthread_t thread;
    int result;
    pthread_mutex_lock(&lock);
    o = find(handle, PIPE);
    if (!o || (operation == ACCEPT ? !o->listener : o->fd < 0)) { pthread_mutex_unlock(&lock); return failed(ERROR_INVALID_HANDLE); }
    if (operation == ACCEPT && o->fd >= 0) { pthread_mutex_unlock(&lock); return failed(ERROR_PIPE_CONNECTED); }
    o->refs++;
    pthread_mutex_unlock(&lock);
    c = calloc(1, sizeof *c);
    c->operation = operation; c->pipe = o; c->buffer = buffer; c->size = size; c->overlapped = overlapped;
    if (o->overlapped && overlapped && o->port) {
        pthread_create(&thread, 0, run_overlapped, c);
        pthread_detach(thread);
        return failed(ERROR_IO_PENDING);
    }
    result = perform(c);
    free(c);
    pthread_mutex_lock(&lock);
    release(o);
    pthread_mutex_unlock(&lock);
    if (transferred) *transferred = result > 0 ? result : 0;
    return result < 0 ? failed(-result) : 1;
}

int ConnectNamedPipe(void *handle, void *overlapped)
{
    return start(handle, ACCEPT, 0, 0, 0, overlapped);
}

int ReadFile(void *handle, void *buffer, int size, int *read, void *overlapped)
{
    return start(handle, READ, buffer, size, read, overlapped);
}

int WriteFile(void *handle, void *buffer, int size, int *written, void *overlapped)
{
    return start(handle, WRITE, buffer, size, written, overlapped);
}

int CloseHandle(void *handle)
{
    struct object *o;
    pthread_mutex_lock(&lock);
    o = find(handle, 0);
    if (!o) { pthread_mutex_unlock(&lock); return failed(ERROR_INVALID_HANDLE); }
    o->closed = 1;
    objects[(intptr_t)handle - HANDLE_BASE] = 0;
    if (o->kind == PIPE) {
        if (o->fd >= 0) shutdown(o->fd, SHUT_RDWR);
        if (write(o->wake[1], "", 1) < 0) { }
        if (o->listener && --o->listener->instances == 0) {
            struct listener **p = &listeners;   /* the last instance: the name is gone */
            while (*p != o->listener) p = &(*p)->next;
            *p = o->listener->next;
            close(o->listener->fd);   /* kept in memory: a woken call may still read it */
            o->listener->fd = -1;
        }
    }
    pthread_cond_broadcast(&changed);
    release(o);
    pthread_mutex_unlock(&lock);
    return 1;
}

/* ---- the memory and modules of this process ---- */

#define CURRENT_PROCESS ((void *)(intptr_t)-1)

typedef struct {
    uint64_t BaseAddress, AllocationBase;
    uint32_t AllocationProtect, Reserved1;
    uint64_t RegionSize;
    uint32_t State, Protect, Type, Reserved2;
} MEMORY_BASIC_INFORMATION;

void *GetCurrentProcess(void)
{
    return CURRENT_PROCESS;
}

/* Calls back for each mapping of /proc/self/maps with its allocation base; stops when the callback says so. */
static int each_mapping(int (*visit)(void *state, uint64_t start, uint64_t end, const char *permissions, uint64_t allocationBase, const char *path), void *state)
{
    char line[4096 + 128], path[4096], last[4096] = "", permissions[8];
    uint64_t start, end, lastEnd = 0, allocationBase = 0;
    int stop = 0;
    FILE *maps = fopen("/proc/self/maps", "r");
    if (!maps)
        return 0;
    while (!stop && fgets(line, sizeof line, maps)) {
        path[0] = 0;
        if (sscanf(line, "%lx-%lx %7s %*s %*s %*s %4095[^\n]", &start, &end, permissions, path) < 3)
            continue;
        if (path[0] != '/' || strcmp(path, last) != 0 || start != lastEnd)
            allocationBase = start;
        stop = visit(state, start, end, permissions, allocationBase, path);
        strcpy(last, path);
        lastEnd = end;
    }
    fclose(maps);
    return stop;
}

struct query { uint64_t address, previousEnd; MEMORY_BASIC_INFORMATION *info; };

static int find_region(void *state, uint64_t start, uint64_t end, const char *permissions, uint64_t allocationBase, const char *path)
{
    struct query *q = state;
    static const uint32_t protections[8] = { 0x01, 0x10, 0x04, 0x40, 0x02, 0x20, 0x04, 0x40 };   /* by x, w, r bits */
    MEMORY_BASIC_INFORMATION *info = q->info;
    int bits = (permissions[0] == 'r') * 4 + (permissions[1] == 'w') * 2 + (permissions[2] == 'x');
    if (end <= q->address) { q->previousEnd = end; return 0; }
    memset(info, 0, sizeof *info);
    if (start > q->address) {   /* a free gap before this mapping */
        info->BaseAddress = q->address & ~(uint64_t)0xFFF;
        if (info->BaseAddress < q->previousEnd) info->BaseAddress = q->previousEnd;
        info->RegionSize = start - info->BaseAddress;
        info->State = 0x10000;
        info->Protect = 0x01;
        return 1;
    }
    info->BaseAddress = start;
    info->AllocationBase = allocationBase;
    info->RegionSize = end - start;
    info->State = bits ? 0x1000 : 0x2000;   /* MEM_COMMIT, or MEM_RESERVE for "---" */
    info->Protect = bits ? protections[bits] : 0;
    info->AllocationProtect = info->Protect;
    info->Type = path[0] == '/' ? 0x1000000 : 0x20000;   /* MEM_IMAGE, MEM_PRIVATE */
    return 1;
}

size_t VirtualQueryEx(void *process, void *address, MEMORY_BASIC_INFORMATION *info, size_t length)
{
    struct query q = { (uint64_t)(uintptr_t)address, 0, info };
    if (process != CURRENT_PROCESS)
        return (size_t)(uintptr_t)fail(ERROR_INVALID_HANDLE, 0);
    if (length < sizeof *info || !each_mapping(find_region, &q))
        return (size_t)(uintptr_t)fail(ERROR_INVALID_PARAMETER, 0);
    return sizeof *info;
}

int ReadProcessMemory(void *process, void *address, void *buffer, size_t size, size_t *read)
{
    struct iovec local = { buffer, size }, remote = { address, size };
    ssize_t done;
    if (process != CURRENT_PROCESS)
        return failed(ERROR_INVALID_HANDLE);
    done = process_vm_readv(getpid(), &local, 1, &remote, 1, 0);
    if (read) *read = done > 0 ? (size_t)done : 0;
    return done == (ssize_t)size ? 1 : failed(ERROR_PARTIAL_COPY);
}

void *LoadLibraryW(const uint16_t *fileName)
{
    char *name = utf8(fileName);
    void *module;
    Dl_info self;
    if (strcasecmp(name, "kernel32.dll") == 0 && dladdr((void *)LoadLibraryW, &self))
        module = dlopen(self.dli_fname, RTLD_NOW | RTLD_NOLOAD);
    else
        module = dlopen(name, RTLD_NOW);
    free(name);
    return module ? module : fail(ERROR_MOD_NOT_FOUND, 0);
}

void *GetProcAddress(void *module, const char *name)
{
    void *function = module ? dlsym(module, name) : 0;
    return function ? function : fail(module ? ERROR_PROC_NOT_FOUND : ERROR_INVALID_HANDLE, 0);
}

struct modules { uint64_t *bases; unsigned capacity, count; uint64_t base; char *path; };

static int add_module(void *state, uint64_t start, uint64_t end, const char *permissions, uint64_t allocationBase, const char *path)
{
    struct modules *m = state;
    if (path[0] == '/' && allocationBase == start) {
        if (m->count < m->capacity) m->bases[m->count] = start;
        m->count++;
    }
    return 0;
}

int EnumProcessModulesEx(void *process, uint64_t *modules, unsigned size, unsigned *needed, int filter)
{
    struct modules m = { modules, size / sizeof *modules, 0, 0, 0 };
    if (process != CURRENT_PROCESS)
        return failed(ERROR_INVALID_HANDLE);
    each_mapping(add_module, &m);
    *needed = m.count * sizeof *modules;
    return 1;
}

static int find_module(void *state, uint64_t start, uint64_t end, const char *permissions, uint64_t allocationBase, const char *path)
{
    struct modules *m = state;
    if (path[0] != '/' || start != m->base)
        return 0;
    m->path = strdup(path);
    return 1;
}

int GetModuleFileNameExW(void *process, void *module, uint16_t *name, int size)
{
    struct modules m = { 0, 0, 0, (uint64_t)(uintptr_t)module, 0 };
    int n = 0;
    const unsigned char *p;
    if (process != CURRENT_PROCESS || !each_mapping(find_module, &m))
        return failed(ERROR_INVALID_HANDLE);
    for (p = (const unsigned char *)m.path; *p && n < size - 1; n++) {   /* UTF-8 (BMP) to UTF-16 */
        unsigned c = *p++;
        if (c >= 0xE0) { c = (c & 0x0F) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0) { c = (c & 0x1F) << 6 | (p[0] & 0x3F); p++; }
        name[n] = (uint16_t)c;
    }
    name[n] = 0;
    free(m.path);
    return n;
}
