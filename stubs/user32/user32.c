/*
 * Stand-in for Windows' user32.dll and Dwmapi.dll: the calls the viewer makes, built into one
 * library that Mono loads in their place (see the viewer's App.config). There is no Windows
 * window manager behind them, so each call changes nothing and answers as such.
 */
#include <stdint.h>

/* No window handles the message: the result is 0. */
intptr_t SendMessage(void *window, uint32_t message, intptr_t wParam, intptr_t lParam)
{
	return 0;
}

/* The message is not posted: FALSE. */
int PostMessage(void *window, uint32_t message, intptr_t wParam, intptr_t lParam)
{
	return 0;
}

/* No window holds the mouse capture, so releasing it succeeds. */
int ReleaseCapture(void)
{
	return 1;
}

/* No thread owns the window: 0. */
uint32_t GetWindowThreadProcessId(void *window, uint32_t *processId)
{
	if (processId)
		*processId = 0;
	return 0;
}

/* The input states are not joined: FALSE. */
int AttachThreadInput(uint32_t attach, uint32_t attachTo, int join)
{
	return 0;
}

/* No window value is kept: reading gives 0, and setting one gives 0 as the value before. */
int32_t GetWindowLong(void *window, int32_t index)
{
	return 0;
}

int32_t SetWindowLong(void *window, int32_t index, int32_t value)
{
	return 0;
}

/* There is no desktop compositor: DWM_E_COMPOSITIONDISABLED, and the rectangle is left alone. */
uint32_t DwmGetWindowAttribute(void *window, uint32_t attribute, void *value, int32_t size)
{
	return 0x80263001u;
}
