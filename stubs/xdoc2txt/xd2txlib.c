/*
 * Stand-in for xdoc2txt's Windows library xd2txlib.dll and for the kernel32 calls that load it
 * (LoadLibrary, GetProcAddress, FreeLibrary), built as libxd2txlib.so for Mono on Linux.
 * Cydevex.JukeDoX.Documents.dll.config maps "kernel32" to this library (Windows ignores that file).
 * LoadLibrary("xd2txlib.dll") opens lib<name>.so beside this library, that is this library itself;
 * ExtractText hands the extraction to LibreOffice (soffice --headless --convert-to) and returns the
 * text as a BSTR laid out and allocated the way Mono frees one here: a 4-byte length in bytes before
 * the UTF-16 characters, the block released with free().
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <ftw.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/wait.h>
#include <unistd.h>

typedef uint16_t wchar16;

/* Converts len bytes of src with iconv; the result is malloc'd, zero-padded, its size in *outlen. */
static char *convert(const char *to, const char *from, const char *src, size_t len, size_t *outlen)
{
    iconv_t cd = iconv_open(to, from);
    if (cd == (iconv_t)-1)
        return NULL;
    size_t size = len * 4 + 4, left = size;
    char *out = calloc(1, size), *in = (char *)src, *p = out;
    if (iconv(cd, &in, &len, &p, &left) == (size_t)-1) {
        free(out);
        out = NULL;
    }
    iconv_close(cd);
    *outlen = size - left;
    return out;
}

static char *utf16_to_utf8(const wchar16 *s)
{
    size_t n = 0, outlen;
    while (s[n])
        n++;
    return convert("UTF-8", "UTF-16LE", (const char *)s, n * 2, &outlen);
}

void *LoadLibrary(const wchar16 *name)
{
    char *file = utf16_to_utf8(name), *path = NULL;
    size_t n = strlen(file);
    Dl_info self;
    if (n > 4 && strcasecmp(file + n - 4, ".dll") == 0 && dladdr((void *)LoadLibrary, &self)) {
        const char *slash = strrchr(self.dli_fname, '/');
        int dirlen = slash ? (int)(slash - self.dli_fname) : 1;
        if (asprintf(&path, "%.*s/lib%.*s.so", dirlen, slash ? self.dli_fname : ".", (int)n - 4, file) < 0)
            path = NULL;
    }
    void *h = dlopen(path ? path : file, RTLD_NOW);
    free(path);
    free(file);
    return h;
}

void *GetProcAddress(void *module, const char *name)
{
    return module ? dlsym(module, name) : NULL;
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}

static int remove_entry(const char *path, const struct stat *sb, int flag, struct FTW *ftw)
{
    return remove(path);
}

/* Runs soffice to convert file into dir with the given filter; returns the output file's path or NULL. */
static char *soffice_convert(const char *file, const char *dir, const char *filter)
{
    char *profile;
    if (asprintf(&profile, "-env:UserInstallation=file://%s/profile", dir) < 0)
        return NULL;
    pid_t pid = fork();
    if (pid == 0) {
        int null = open("/dev/null", O_WRONLY);
        dup2(null, 1);
        dup2(null, 2);
        execlp("soffice", "soffice", "--headless", "--norestore", profile,
               "--convert-to", filter, "--outdir", dir, file, (char *)NULL);
        _exit(127);
    }
    free(profile);
    if (pid < 0)
        return NULL;
    /* Mono's signals may interrupt the wait */
    while (waitpid(pid, NULL, 0) < 0 && errno == EINTR)
        ;
    char *out = NULL;
    DIR *d = opendir(dir);
    struct dirent *e;
    while (d && !out && (e = readdir(d)))
        if (e->d_type == DT_REG && asprintf(&out, "%s/%s", dir, e->d_name) < 0)
            out = NULL;
    if (d)
        closedir(d);
    return out;
}

/* Text documents go out through Writer's text filter, spreadsheets through Calc's CSV filter (UTF-8). */
int ExtractText(const wchar16 *path, unsigned char property, wchar16 **text)
{
    static const char *filters[] = { "txt:Text (encoded):UTF8", "csv:Text - txt - csv (StarCalc):44,34,76" };
    if (property || !path || !text)
        return -1;
    char dir[] = "/tmp/xd2txlib.XXXXXX";
    if (!mkdtemp(dir))
        return -1;
    char *file = utf16_to_utf8(path), *out = NULL;
    for (size_t i = 0; file && !out && i < sizeof filters / sizeof *filters; i++)
        out = soffice_convert(file, dir, filters[i]);
    int result = -1;
    FILE *f = out ? fopen(out, "rb") : NULL;
    if (f) {
        fseek(f, 0, SEEK_END);
        long size = ftell(f);
        rewind(f);
        char *utf8 = malloc(size + 1);
        size = (long)fread(utf8, 1, size, f);
        fclose(f);
        int bom = size >= 3 && memcmp(utf8, "\xEF\xBB\xBF", 3) == 0 ? 3 : 0;
        size_t len;
        char *utf16 = convert("UTF-16LE", "UTF-8", utf8 + bom, size - bom, &len);
        free(utf8);
        char *bstr = utf16 ? malloc(4 + len + 2) : NULL;
        if (bstr) {
            *(uint32_t *)bstr = (uint32_t)len;
            memcpy(bstr + 4, utf16, len);
            bstr[4 + len] = bstr[5 + len] = 0;
            if (*text)
                free((char *)*text - 4);
            *text = (wchar16 *)(bstr + 4);
            result = (int)(len / 2);
        }
        free(utf16);
    }
    free(out);
    free(file);
    nftw(dir, remove_entry, 16, FTW_DEPTH | FTW_PHYS);
    return result;
}
