/* Stands in for Windows: the user32 and kernel32 functions that Ke imports, for Mono on Linux.
   stubs/run builds it into libuser32.so and libkernel32.so. Each call is appended to
   $KE_STATE/calls.log; the language functions answer from LANG (zh: 0x0804, else 0x0409). */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static void log_call(const char *format, ...)
{
    char path[4096];
    snprintf(path, sizeof path, "%s/calls.log", getenv("KE_STATE") ? getenv("KE_STATE") : ".");
    FILE *log = fopen(path, "a");
    if (!log) return;
    va_list args;
    va_start(args, format);
    vfprintf(log, format, args);
    va_end(args);
    fputc('\n', log);
    fclose(log);
}

void *FindWindow(const char *class_name, const char *title) { log_call("FindWindow %s %s", class_name, title); return NULL; }
int ShowWindow(void *window, int show) { log_call("ShowWindow %p %d", window, show); return 0; }

intptr_t SendMessageTimeout(void *window, unsigned message, intptr_t wparam, const char *lparam,
                            unsigned flags, unsigned timeout, intptr_t *result)
{
    log_call("SendMessageTimeout %p %u %s", window, message, lparam);
    *result = 0;
    return 1;
}

int SystemParametersInfo(int action, int param, const char *value, int ini) { log_call("SystemParametersInfo %d %s %d", action, value, ini); return 1; }
void keybd_event(unsigned char key, unsigned char scan, unsigned flags, uintptr_t extra) { log_call("keybd_event %d %u", key, flags); }

static uint16_t language(const char *function)
{
    const char *lang = getenv("LANG");
    uint16_t id = lang && strncmp(lang, "zh", 2) == 0 ? 0x0804 : 0x0409;
    log_call("%s 0x%04x", function, id);
    return id;
}

uint16_t GetUserDefaultUILanguage(void) { return language("GetUserDefaultUILanguage"); }
uint16_t GetUserDefaultLangID(void) { return language("GetUserDefaultLangID"); }
uint16_t GetSystemDefaultLangID(void) { return language("GetSystemDefaultLangID"); }
