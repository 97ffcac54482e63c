/* Stand-in for the native code that the receiver calls through P/Invoke ("qsnative"): the QS SDK
   (QSSYS_ memory, QS times, tick count, debug streams), the Windows API (events, CopyMemory) and
   the MSVC runtime (operator new and delete, memset, strcpy_s, pointer encoding). Only the
   functions that the receiver's code calls. The build compiles it with gcc into libqsnative.so. */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>

#if defined(__i386__)
#define WINAPI __attribute__((stdcall))
#else
#define WINAPI
#endif

/* ---- MSVC runtime ---- */

void* AllocateMemory(uint32_t nSize) { return malloc(nSize); }

void delete(void* p) { free(p); }

void* memset(void* pDest, int c, uint32_t nCount)
{
    unsigned char* d = pDest;
    while (nCount--)
        *d++ = (unsigned char)c;
    return pDest;
}

int strcpy_s(char* szDest, uint32_t nSize, const char* szSource)
{
    uint32_t i;
    if (szDest == NULL || nSize == 0)
        return EINVAL;
    if (szSource == NULL) {
        szDest[0] = 0;
        return EINVAL;
    }
    for (i = 0; i < nSize; i++)
        if ((szDest[i] = szSource[i]) == 0)
            return 0;
    szDest[0] = 0;
    return ERANGE;
}

void _invalid_parameter_noinfo(void)
{
    fprintf(stderr, "qsnative: invalid parameter\n");
    abort();
}

static uintptr_t g_nPointerCookie = 0x5a5a5a5a;

void* _encode_pointer(void* p) { return (void*)((uintptr_t)p ^ g_nPointerCookie); }

void* _decode_pointer(void* p) { return (void*)((uintptr_t)p ^ g_nPointerCookie); }

void _cexit(void) { fflush(NULL); }

/* ---- Windows API ---- */

void* CopyMemory(void* pDest, const void* pSource, uint32_t nLength)
{
    unsigned char* d = pDest;
    const unsigned char* s = pSource;
    while (nLength--)
        *d++ = *s++;
    return pDest;
}

typedef struct {
    pthread_mutex_t lock;
    pthread_cond_t signaled;
    int bManualReset;
    int bState;
} s_Event;

void* WINAPI CreateEventA(void* pAttributes, int bManualReset, int bInitialState, const char* szName)
{
    s_Event* pEvent = malloc(sizeof(s_Event));
    pthread_mutex_init(&pEvent->lock, NULL);
    pthread_cond_init(&pEvent->signaled, NULL);
    pEvent->bManualReset = bManualReset;
    pEvent->bState = bInitialState;
    return pEvent;
}

int WINAPI SetEvent(void* hEvent)
{
    s_Event* pEvent = hEvent;
    pthread_mutex_lock(&pEvent->lock);
    pEvent->bState = 1;
    pthread_cond_broadcast(&pEvent->signaled);
    pthread_mutex_unlock(&pEvent->lock);
    return 1;
}

/* 0 (WAIT_OBJECT_0) once signaled, 0x102 (WAIT_TIMEOUT) after nMilliseconds (0xFFFFFFFF: never) */
uint32_t WINAPI WaitForSingleObject(void* hEvent, uint32_t nMilliseconds)
{
    s_Event* pEvent = hEvent;
    struct timespec deadline;
    int rc = 0;
    clock_gettime(CLOCK_REALTIME, &deadline);
    deadline.tv_sec += nMilliseconds / 1000;
    deadline.tv_nsec += (long)(nMilliseconds % 1000) * 1000000L;
    if (deadline.tv_nsec >= 1000000000L) {
        deadline.tv_sec++;
        deadline.tv_nsec -= 1000000000L;
    }
    pthread_mutex_lock(&pEvent->lock);
    while (!pEvent->bState && rc == 0)
        rc = (nMilliseconds == 0xFFFFFFFFu) ? pthread_cond_wait(&pEvent->signaled, &pEvent->lock)
                                             : pthread_cond_timedwait(&pEvent->signaled, &pEvent->lock, &deadline);
    if (!pEvent->bState) {
        pthread_mutex_unlock(&pEvent->lock);
        return 0x102;
    }
    if (!pEvent->bManualReset)
        pEvent->bState = 0;
    pthread_mutex_unlock(&pEvent->lock);
    return 0;
}

int WINAPI CloseHandle(void* hEvent)
{
    s_Event* pEvent = hEvent;
    pthread_cond_destroy(&pEvent->signaled);
    pthread_mutex_destroy(&pEvent->lock);
    free(pEvent);
    return 1;
}

/* ---- QS SDK ---- */

/* a QS time: 100-ns intervals since 1601-01-01 */
typedef struct {
    uint32_t dwLowDateTime;
    uint32_t dwHighDateTime;
} s_QS_Time;

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} s_QS_SystemTime;

#define MILLISECS_PER_DAY 86400000ULL
#define MILLISECS_1601_TO_1970 11644473600000ULL

void* QSSYS_AllocBasic(uint32_t nSize) { return malloc(nSize); }

void QSSYS_FreeBasic(void* p) { free(p); }

uint64_t QS_TimeToMillisecs(const s_QS_Time* pTime)
{
    return ((((uint64_t)pTime->dwHighDateTime) << 32) | pTime->dwLowDateTime) / 10000;
}

void MillisecsToQS_Time(uint64_t nMillisecs, s_QS_Time* pTime)
{
    uint64_t nTicks = nMillisecs * 10000;
    pTime->dwLowDateTime = (uint32_t)nTicks;
    pTime->dwHighDateTime = (uint32_t)(nTicks >> 32);
}

int64_t ConvertQSTimeToTimeT(const s_QS_Time* pTime)
{
    return ((int64_t)QS_TimeToMillisecs(pTime) - (int64_t)MILLISECS_1601_TO_1970) / 1000;
}

void ConvertQSTimeToQSSystemTime(const s_QS_Time* pTime, s_QS_SystemTime* pSystemTime)
{
    uint64_t nMillisecs = QS_TimeToMillisecs(pTime);
    uint64_t nDays = nMillisecs / MILLISECS_PER_DAY;
    uint64_t nDayMillisecs = nMillisecs % MILLISECS_PER_DAY;
    /* the civil date of a day count, in 400-year eras of 146097 days from 0000-03-01 */
    uint64_t z = nDays + 584694;
    uint64_t era = z / 146097;
    uint64_t doe = z - era * 146097;
    uint64_t yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365;
    uint64_t doy = doe - (365 * yoe + yoe / 4 - yoe / 100);
    uint64_t mp = (5 * doy + 2) / 153;
    pSystemTime->wDay = (uint16_t)(doy - (153 * mp + 2) / 5 + 1);
    pSystemTime->wMonth = (uint16_t)(mp < 10 ? mp + 3 : mp - 9);
    pSystemTime->wYear = (uint16_t)(yoe + era * 400 + (pSystemTime->wMonth <= 2));
    pSystemTime->wDayOfWeek = (uint16_t)((nDays + 1) % 7); /* 1601-01-01 was a Monday */
    pSystemTime->wHour = (uint16_t)(nDayMillisecs / 3600000);
    pSystemTime->wMinute = (uint16_t)(nDayMillisecs / 60000 % 60);
    pSystemTime->wSecond = (uint16_t)(nDayMillisecs / 1000 % 60);
    pSystemTime->wMilliseconds = (uint16_t)(nDayMillisecs % 1000);
}

uint64_t QSR_GetTickCount(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (uint64_t)now.tv_sec * 1000 + (uint64_t)now.tv_nsec / 1000000;
}

/* debug streams are allocated by the SDK; terminating one frees it */
void TerminateDebugStream(void** ppDebugStream)
{
    free(*ppDebugStream);
    *ppDebugStream = NULL;
}
