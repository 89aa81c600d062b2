/* Plain stand-in for the Wintab tablet driver (wintab32) and its pen, which these machines lack.
 * The tablet is attached when the environment variable WINTAB32_PACKETS names a readable text
 * file; its lines are the pen's packets, "serial buttons x y z pressure", queued in that order
 * when a context opens. Built as the shared library wintab32.Dll by wintab32.targets. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define WTI_DEFCONTEXT 3

typedef struct {
	char lcName[40];
	uint32_t lcOptions, lcStatus, lcLocks, lcMsgBase, lcDevice, lcPktRate;
	uint64_t lcPktData, lcPktMode, lcMoveMask, lcBtnDnMask, lcBtnUpMask;
	int64_t lcInOrgX, lcInOrgY, lcInOrgZ, lcInExtX, lcInExtY, lcInExtZ;
	int64_t lcOutOrgX, lcOutOrgY, lcOutOrgZ, lcOutExtX, lcOutExtY, lcOutExtZ;
	uint64_t lcSensX, lcSensY, lcSensZ;
	int32_t lcSysMode;
	int32_t lcSysOrgX, lcSysOrgY, lcSysExtX, lcSysExtY;
	uint64_t lcSysSensX, lcSysSensY;
} LOGCONTEXT;

typedef struct {
	uint64_t pkButtons;
	int64_t pkX, pkY, pkZ;
	int32_t pkNormalPressure;
} PACKET;

typedef struct {
	unsigned int serial;
	PACKET packet;
} queued;

typedef struct context {
	uintptr_t handle;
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
	PACKET *p = &q.packet;
	if (!f)
		return NULL;
	c = calloc(1, sizeof *c);
	while (fscanf(f, "%u %llu %lld %lld %lld %d", &q.serial, (unsigned long long *)&p->pkButtons,
			(long long *)&p->pkX, (long long *)&p->pkY, (long long *)&p->pkZ, &p->pkNormalPressure) == 6) {
		c->queue = realloc(c->queue, (c->count + 1) * sizeof q);
		c->queue[c->count++] = q;
	}
	fclose(f);
	default_context(lc);
	c->handle = ++last_handle;
	c->link = open_contexts;
	open_contexts = c;
	return (void *)c->handle;
}

int WTPacket(void *hCtx, unsigned int serial, PACKET *pkt)
{
	context *c = *find(hCtx);
	size_t i;
	if (!c)
		return 0;
	for (i = c->next; i < c->count; i++)
		if (c->queue[i].serial == serial) {
			*pkt = c->queue[i].packet;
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
