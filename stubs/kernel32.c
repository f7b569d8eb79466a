/* Stand-in for the Windows kernel32.dll clock call, so TimeSync can run under Mono on Linux.
   It exports SetSystemTime only: it prints the UTC time it is given and returns success.
   It does not touch this machine's clock. */
#include <stdio.h>

typedef struct
{
	unsigned short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

int SetSystemTime(const SYSTEMTIME *t)
{
	printf("SetSystemTime %04u-%02u-%02u %02u:%02u:%02u\n", t->wYear, t->wMonth, t->wDay, t->wHour, t->wMinute, t->wSecond);
	fflush(stdout);
	return 1;
}
