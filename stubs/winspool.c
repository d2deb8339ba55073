/* Stand-in for winspool.drv, the Windows print spooler, with a printer that does not exist
 * here. A non-empty printer name opens; the bytes of each document are appended to
 * <folder>/<printer name>.prn, the folder named by PRINTER_STUB_DIR (else the current one).
 * An empty name fails with ERROR_INVALID_PRINTER_NAME as the last error (errno).
 * Built by stubs/Makefile into stubs/bin, which LD_LIBRARY_PATH names. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t BOOL;
typedef uint32_t DWORD;
typedef char *LPSTR;

#define ERROR_INVALID_PRINTER_NAME 1801

typedef struct {
    LPSTR pDocName;
    LPSTR pOutputFile;
    LPSTR pDatatype;
} DOC_INFO_1A;

BOOL OpenPrinterA(LPSTR name, void **printer, void *defaults)
{
    const char *dir = getenv("PRINTER_STUB_DIR");
    char *path;

    if (!name || !*name) {
        errno = ERROR_INVALID_PRINTER_NAME;
        return 0;
    }
    if (!dir)
        dir = ".";
    path = malloc(strlen(dir) + strlen(name) + 6);
    sprintf(path, "%s/%s.prn", dir, name);
    *printer = path;
    return 1;
}

BOOL ClosePrinter(void *printer)
{
    free(printer);
    return 1;
}

DWORD StartDocPrinterA(void *printer, DWORD level, DOC_INFO_1A *docInfo) { return 1; }
BOOL EndDocPrinter(void *printer) { return 1; }
BOOL StartPagePrinter(void *printer) { return 1; }
BOOL EndPagePrinter(void *printer) { return 1; }

BOOL WritePrinter(void *printer, void *bytes, DWORD count, DWORD *written)
{
    FILE *out = fopen((char *)printer, "ab");

    if (!out)
        return 0;
    *written = (DWORD)fwrite(bytes, 1, count, out);
    fclose(out);
    return *written == count;
}
