/* Plain stand-in for the Wintab tablet driver (wintab32) and its pen, which these machines lack.
 * The tablet is attached when the environment variable WINTAB32_PACKETS names a readable text
 * file; its lines are the pen's packets, "serial buttons x y z pressure", queued in that order
 * when a context opens. Like the driver, it keeps the lcPktData of the context it is handed, and
 * a packet carries those of the items buttons, x, y, z and pressure that it asks for, in that
 * order, each 32 bits wide. Built as the shared library wintab32.Dll by wintab32.targets. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define WTI_DEFCONTEXT 3
#define PK_BUTTONS 0x0040
#define ITEMS 5

typedef struct {
	char lcName[40];
	uint32_t lcOptions, lcStatus, lcLocks, lcMsgBase, lcDevice, lcPktRate;
	uint32_t lcPktData, lcPktMode, lcMoveMask, lcBtnDnMask, lcBtnUpMask;
	int32_t lcInOrgX, lcInOrgY, lcInOrgZ, lcInExtX, lcInExtY, lcInExtZ;
	int32_t lcOutOrgX, lcOutOrgY, lcOutOrgZ, lcOutExtX, lcOutExtY, lcOutExtZ;
	uint32_t lcSensX, lcSensY, lcSensZ;
	int32_t lcSysMode;
	int32_t lcSysOrgX, lcSysOrgY, lcSysExtX, lcSysExtY;
	uint32_t lcSysSensX, lcSysSensY;
} LOGCONTEXT;

typedef struct {
	unsigned int serial;
	int32_t item[ITEMS];
} queued;

typedef struct context {
	uintptr_t handle;
	uint32_t pktData;
	queued *queue;
	size_t count, next;
	struct context *link;
} context;

static context *open_contexts;
static uintptr_t last_handle;

static FILE *open_packets(void)
{
	const char *path = getenv("WINTAB32_PACKETS");
	return path ? fopen(path, "r") : NULL;
}

static void default_context(LOGCONTEXT *lc)
{
	memset(lc, 0, sizeof *lc);
	strcpy(lc->lcName, "Stand-in tablet");
	lc->lcPktData = 0x0040 | 0x0080 | 0x0100 | 0x0200 | 0x0400;
	lc->lcInExtX = lc->lcOutExtX = 34080;
	lc->lcInExtY = lc->lcOutExtY = 27660;
	lc->lcSensX = lc->lcSensY = lc->lcSensZ = 65536;
}

static context **find(void *handle)
{
	context **at = &open_contexts;
	while (*at && (*at)->handle != (uintptr_t)handle)
		at = &(*at)->link;
	return at;
}

unsigned int WTInfo(unsigned int category, unsigned int index, LOGCONTEXT *lc)
{
	FILE *f;
	if (category != WTI_DEFCONTEXT || !(f = open_packets()))
		return 0;
	fclose(f);
	default_context(lc);
	return sizeof *lc;
}

void *WTOpen(void *hWnd, LOGCONTEXT *lc, int enable)
{
	FILE *f = open_packets();
	context *c;
	queued q;
	if (!f)
		return NULL;
	c = calloc(1, sizeof *c);
	while (fscanf(f, "%u %d %d %d %d %d", &q.serial, &q.item[0], &q.item[1], &q.item[2], &q.item[3], &q.item[4]) == 6) {
		c->queue = realloc(c->queue, (c->count + 1) * sizeof q);
		c->queue[c->count++] = q;
	}
	fclose(f);
	c->pktData = lc->lcPktData;
	c->handle = ++last_handle;
	c->link = open_contexts;
	open_contexts = c;
	return (void *)c->handle;
}

int WTPacket(void *hCtx, unsigned int serial, int32_t *pkt)
{
	context *c = *find(hCtx);
	size_t i;
	int item;
	if (!c)
		return 0;
	for (i = c->next; i < c->count; i++)
		if (c->queue[i].serial == serial) {
			for (item = 0; item < ITEMS; item++)
				if (c->pktData & PK_BUTTONS << item)
					*pkt++ = c->queue[i].item[item];
			c->next = i + 1;
			return 1;
		}
	return 0;
}

int WTClose(void *hCtx)
{
	context **at = find(hCtx), *c = *at;
	if (!c)
		return 0;
	*at = c->link;
	free(c->queue);
	free(c);
	return 1;
}
