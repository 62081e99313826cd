/* Stand-in for the three Windows console calls of GradientText (kernel32.dll), for running off
   Windows, where a terminal already reads the escape codes. Built as kernel32.dll.so. */
#include <stdint.h>

intptr_t GetStdHandle(int handle)
{
    return handle;
}

int GetConsoleMode(intptr_t handle, int *mode)
{
    *mode = 0;
    return 1;
}

int SetConsoleMode(intptr_t handle, int mode)
{
    return 1;
}
