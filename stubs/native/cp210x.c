/* Stand-in (native library): the two P/Invoke targets of the instrument's connect path that Mono
 * lacks, loaded in their place through the dllmap in DorviLor.exe.config.
 * - kernel32 CreateFile (CharSet.Unicode, so Mono finds it as CreateFileW): opens the USB bridge
 *   for its GPIO latch. The name it is given starts with a hidden-string prefix, so it is not used.
 *   The handle is a descriptor on /dev/null. Mono's SafeFileHandle closes only descriptors Mono
 *   opened itself, so one descriptor is opened on the first call and handed out on every call.
 * - CP210xRuntime CP210xRT_WriteLatch / CP210xRT_ReadLatch: the bridge's GPIO latch, kept for
 *   that handle; a write sets the bits under its mask, a read returns the latch. 0 is success. */
#include <fcntl.h>
#include <stdint.h>

#define STATUS_SUCCESS 0
#define STATUS_INVALID_HANDLE 1

static intptr_t bridge = -1;
static uint16_t latch_value = 0xFFFF; /* GPIO pins idle high */

intptr_t CreateFileW(const uint16_t *name, uint32_t access, uint32_t share, void *security,
		     uint32_t disposition, uint32_t flags, void *template_file)
{
	if (bridge < 0)
		bridge = open("/dev/null", O_RDWR | O_CLOEXEC);
	return bridge;
}

int CP210xRT_WriteLatch(intptr_t handle, uint16_t mask, uint16_t latch)
{
	if (handle < 0 || handle != bridge)
		return STATUS_INVALID_HANDLE;
	latch_value = (uint16_t)((latch_value & ~mask) | (latch & mask));
	return STATUS_SUCCESS;
}

int CP210xRT_ReadLatch(intptr_t handle, uint16_t *latch)
{
	if (handle < 0 || handle != bridge || !latch)
		return STATUS_INVALID_HANDLE;
	*latch = latch_value;
	return STATUS_SUCCESS;
}
