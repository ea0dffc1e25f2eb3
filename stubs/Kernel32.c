/* Stand-in for Windows' Kernel32.dll, built to libKernel32.so: GetSystemTime fills a SYSTEMTIME
   with the current UTC time from the C library. */
#include <sys/time.h>
#include <time.h>

typedef struct
{
    unsigned short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

void GetSystemTime(SYSTEMTIME *systemTime)
{
    struct timeval now;
    struct tm utc;
    gettimeofday(&now, NULL);
    gmtime_r(&now.tv_sec, &utc);
    systemTime->wYear = utc.tm_year + 1900;
    systemTime->wMonth = utc.tm_mon + 1;
    systemTime->wDayOfWeek = utc.tm_wday;
    systemTime->wDay = utc.tm_mday;
    systemTime->wHour = utc.tm_hour;
    systemTime->wMinute = utc.tm_min;
    systemTime->wSecond = utc.tm_sec;
    systemTime->wMilliseconds = now.tv_usec / 1000;
}
