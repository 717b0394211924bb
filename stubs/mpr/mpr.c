/*
 * Stand-in for the Windows networking library mpr.dll, for running the program
 * under Mono on Linux.
 *
 * Why: the program logs in to \\server\share folders through
 * UNCAccessWithCredentials, which calls WNetAddConnection2 and
 * WNetCancelConnection2 in mpr.dll. There is no mpr.dll (and no Windows file
 * sharing) here, so this small library answers those two calls instead. Mono
 * loads it in place of mpr.dll: for DllImport("mpr.dll") it also tries
 * libmpr.so, next to the assembly that declares the import, then in its own
 * lib folder, then on the linker's path (LD_LIBRARY_PATH). scripts/setup.sh
 * copies it next to SmartFileNDbSync.exe; the tests, which run a shadow copy
 * of the exe, find it through LD_LIBRARY_PATH=stubs/mpr.
 * It does not mount or open anything: it only checks the user name and
 * password and keeps a small table of "connected" remote names.
 *
 * Configuration (read from the environment on every call):
 *   MPR_STUB_USER      the one accepted user name, compared with the lpUsername
 *                      argument as passed (including any "DOMAIN\" prefix),
 *                      ignoring ASCII case, as Windows does for user names
 *   MPR_STUB_PASSWORD  the one accepted password, compared exactly
 * If either is unset, every login is refused.
 *
 * Results (Windows error codes):
 *   WNetAddConnection2[W]     0    NO_ERROR            user and password match
 *                             67   ERROR_BAD_NET_NAME   lpRemoteName missing or not "\\..."
 *                             87   ERROR_INVALID_PARAMETER  lpNetResource is NULL
 *                             1326 ERROR_LOGON_FAILURE  wrong/missing user or password,
 *                                                       or the stub is not configured
 *   WNetCancelConnection2[W]  0    NO_ERROR            the name (remote or local) was connected
 *                             2250 ERROR_NOT_CONNECTED  it was not
 *
 * Strings: the P/Invoke declarations use CharSet.Unicode, which Mono marshals
 * as UTF-16 (2-byte units) on every platform, so they are read here as
 * uint16_t arrays, not wchar_t. The NETRESOURCE class must carry
 * [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)] too, as on
 * Windows (otherwise its strings arrive as 8-bit text and lpRemoteName is
 * refused with 67, which is also what Windows' W function would make of it).
 *
 * Build: stubs/mpr/build.sh  ->  stubs/mpr/libmpr.so
 */

#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#define NO_ERROR                0
#define ERROR_BAD_NET_NAME      67
#define ERROR_INVALID_PARAMETER 87
#define ERROR_LOGON_FAILURE     1326
#define ERROR_NOT_CONNECTED     2250

#define MAX_NAME   1024   /* UTF-8 bytes kept per name, including the NUL */
#define MAX_UNITS  32767  /* longest UTF-16 string looked at (Windows' path limit) */
#define MAX_CONN   64     /* connected names remembered; the oldest is dropped */

/* NETRESOURCEW as marshalled by Mono/.NET: LayoutKind.Sequential, four DWORDs
 * then four string pointers. */
typedef struct {
    int32_t dwScope;
    int32_t dwType;
    int32_t dwDisplayType;
    int32_t dwUsage;
    const uint16_t *lpLocalName;
    const uint16_t *lpRemoteName;
    const uint16_t *lpComment;
    const uint16_t *lpProvider;
} NETRESOURCEW;

typedef struct {
    int used;
    char remote[MAX_NAME];
    char local[MAX_NAME];
} conn_t;

static conn_t conns[MAX_CONN];
static int next_slot = 0;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* UTF-16 (NUL-terminated) to UTF-8 in out[size]. Returns 0 if s is NULL or does
 * not fit, 1 otherwise. Unpaired surrogates become U+FFFD. */
static int utf16_to_utf8(const uint16_t *s, char *out, size_t size)
{
    size_t n = 0;
    int i;

    if (s == NULL || size == 0)
        return 0;
    for (i = 0; i < MAX_UNITS && s[i] != 0; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c <= 0xDBFF && s[i + 1] >= 0xDC00 && s[i + 1] <= 0xDFFF) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        } else if (c >= 0xD800 && c <= 0xDFFF) {
            c = 0xFFFD;
        }
        if (c < 0x80) {
            if (n + 1 >= size) return 0;
            out[n++] = (char)c;
        } else if (c < 0x800) {
            if (n + 2 >= size) return 0;
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            if (n + 3 >= size) return 0;
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            if (n + 4 >= size) return 0;
            out[n++] = (char)(0xF0 | (c >> 18));
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    if (i >= MAX_UNITS)
        return 0;
    out[n] = '\0';
    return 1;
}

static int ascii_lower(int c)
{
    return (c >= 'A' && c <= 'Z') ? c + ('a' - 'A') : c;
}

/* Equal ignoring ASCII case (user names, UNC names and drive letters). */
static int same_nocase(const char *a, const char *b)
{
    size_t i;
    for (i = 0; i < MAX_NAME; i++) {
        if (ascii_lower((unsigned char)a[i]) != ascii_lower((unsigned char)b[i]))
            return 0;
        if (a[i] == '\0')
            return 1;
    }
    return 0;
}

static void remember(const char *remote, const char *local)
{
    int i;

    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_CONN; i++) {
        if (conns[i].used && same_nocase(conns[i].remote, remote)) {
            strcpy(conns[i].local, local);   /* both fit: same MAX_NAME buffers */
            pthread_mutex_unlock(&lock);
            return;
        }
    }
    conns[next_slot].used = 1;
    strcpy(conns[next_slot].remote, remote);
    strcpy(conns[next_slot].local, local);
    next_slot = (next_slot + 1) % MAX_CONN;
    pthread_mutex_unlock(&lock);
}

static int forget(const char *name)
{
    int i, found = 0;

    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_CONN; i++) {
        if (conns[i].used && (same_nocase(conns[i].remote, name) ||
                              (conns[i].local[0] != '\0' && same_nocase(conns[i].local, name)))) {
            conns[i].used = 0;
            found = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return found;
}

int WNetAddConnection2W(const NETRESOURCEW *lpNetResource, const uint16_t *lpPassword,
                        const uint16_t *lpUsername, int32_t dwFlags)
{
    char remote[MAX_NAME], local[MAX_NAME], user[MAX_NAME], password[MAX_NAME];
    const char *want_user = getenv("MPR_STUB_USER");
    const char *want_password = getenv("MPR_STUB_PASSWORD");

    (void)dwFlags;
    if (lpNetResource == NULL)
        return ERROR_INVALID_PARAMETER;
    if (!utf16_to_utf8(lpNetResource->lpRemoteName, remote, sizeof remote) ||
        remote[0] != '\\' || remote[1] != '\\')
        return ERROR_BAD_NET_NAME;
    if (!utf16_to_utf8(lpNetResource->lpLocalName, local, sizeof local))
        local[0] = '\0';

    if (want_user == NULL || want_password == NULL)
        return ERROR_LOGON_FAILURE;
    if (!utf16_to_utf8(lpUsername, user, sizeof user) ||
        !utf16_to_utf8(lpPassword, password, sizeof password))
        return ERROR_LOGON_FAILURE;
    if (!same_nocase(user, want_user) || strcmp(password, want_password) != 0)
        return ERROR_LOGON_FAILURE;

    remember(remote, local);
    return NO_ERROR;
}

int WNetAddConnection2(const NETRESOURCEW *lpNetResource, const uint16_t *lpPassword,
                       const uint16_t *lpUsername, int32_t dwFlags)
{
    return WNetAddConnection2W(lpNetResource, lpPassword, lpUsername, dwFlags);
}

int WNetCancelConnection2W(const uint16_t *lpName, int32_t dwFlags, int32_t fForce)
{
    char name[MAX_NAME];

    (void)dwFlags;
    (void)fForce;
    if (!utf16_to_utf8(lpName, name, sizeof name))
        return ERROR_NOT_CONNECTED;
    return forget(name) ? NO_ERROR : ERROR_NOT_CONNECTED;
}

int WNetCancelConnection2(const uint16_t *lpName, int32_t dwFlags, int32_t fForce)
{
    return WNetCancelConnection2W(lpName, dwFlags, fForce);
}
