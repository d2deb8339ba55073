/* Stand-in for MAPI32.DLL, the Simple MAPI library of the user's mail client, which does not
 * exist here. It stands in for the client's compose window: MAPISendMail writes what it was
 * handed (each recipient with its class, the subject, the body and each attachment's path) as
 * plain text to the file that MAPI_STUB_OUT names, else to standard output, and returns
 * success. Built by stubs/Makefile into stubs/bin, which LD_LIBRARY_PATH names. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef uint32_t ULONG;
typedef char *LPSTR;

typedef struct {
    ULONG ulReserved;
    ULONG ulRecipClass;
    LPSTR lpszName;
    LPSTR lpszAddress;
    ULONG ulEIDSize;
    void *lpEntryID;
} MapiRecipDesc;

typedef struct {
    ULONG ulReserved;
    ULONG flFlags;
    ULONG nPosition;
    LPSTR lpszPathName;
    LPSTR lpszFileName;
    void *lpFileType;
} MapiFileDesc;

typedef struct {
    ULONG ulReserved;
    LPSTR lpszSubject;
    LPSTR lpszNoteText;
    LPSTR lpszMessageType;
    LPSTR lpszDateReceived;
    LPSTR lpszConversationID;
    ULONG flFlags;
    MapiRecipDesc *lpOriginator;
    ULONG nRecipCount;
    MapiRecipDesc *lpRecips;
    ULONG nFileCount;
    MapiFileDesc *lpFiles;
} MapiMessage;

static const char *text(const char *s) { return s ? s : ""; }

ULONG MAPISendMail(uintptr_t session, uintptr_t uiParam, MapiMessage *message, ULONG flags, ULONG reserved)
{
    static const char *classes[] = { "From", "To", "CC", "BCC" };
    const char *path = getenv("MAPI_STUB_OUT");
    FILE *out = path ? fopen(path, "w") : stdout;
    ULONG i;

    if (!out)
        return 2; /* MAPI_E_FAILURE */
    for (i = 0; i < message->nRecipCount; i++) {
        ULONG c = message->lpRecips[i].ulRecipClass;
        fprintf(out, "%s: %s\n", c < 4 ? classes[c] : "?", text(message->lpRecips[i].lpszName));
    }
    fprintf(out, "Subject: %s\nBody: %s\n", text(message->lpszSubject), text(message->lpszNoteText));
    for (i = 0; i < message->nFileCount; i++)
        fprintf(out, "Attachment: %s\n", text(message->lpFiles[i].lpszPathName));
    if (out != stdout)
        fclose(out);
    return 0; /* SUCCESS_SUCCESS */
}
