/* Plain stand-in for the Windows shell (shell32.dll), which this machine lacks:
   SHChangeNotify prints the event and flags that it got. */
#include <stdio.h>

void SHChangeNotify(int eventId, unsigned int flags, const void *item1, const void *item2)
{
    printf("SHChangeNotify event 0x%x flags 0x%x\n", eventId, flags);
    fflush(stdout);
}
