/*
 * Stand-in for the game's native voxel library "mc", which is not here.
 * Build: gcc -shared -fPIC -O2 -o libmc.so mc.c -lpthread
 *
 * It keeps the world's chunks in memory and answers the entry points that the C# side declares
 * with DllImport("mc"). All calls are cdecl (on x86-64 Linux the C# StdCall delegates are the
 * same); C# bool is a 4-byte int, strings in structs are char*, delegates are function pointers.
 *
 * World
 *   A chunk is CHUNK_X x CHUNK_Y x CHUNK_Z = 16 x 128 x 16 cells, each a block id byte and a 32-bit
 *   state. Chunks are keyed by their origin (x,z multiples of 16, floor-divided, so cell -1 is in
 *   the chunk at -16). AddChunk/SaveChunk take any world cell (x,z) and use its chunk's origin.
 *   A new chunk is filled, in this order of preference:
 *     1. the file SaveChunk wrote for it, <persistentDataPath>/<worldName>/chunk_<x>_<z>.dat
 *        (only when SetConfig's saveTerrain is true);
 *     2. the volume given by SetWorldData (bytes [x][y][z], z fastest, world cell (0,0,0) at
 *        volume (0,0,0); cells outside the volume are air);
 *     3. flat ground: y=0 bedrock (id 17), y=1..3 dirt (id 3), y=4 grass (id 1), air above.
 *   Each cell's state is the state AddPrefab registered for its id (0 if unregistered; air 0);
 *   the generated bedrock layer at y=0 is also Immortal (BlockState.Immortal, 1 << 12).
 *   Cases 2 and 3 then call the generator (WorldConfig.generatorFunc or SetGenerator) if one is set.
 *   File format: "MCC1", int originX, int originZ, blocks[16*128*16], int32 states[16*128*16]
 *   (cell index (x*CHUNK_Y + y)*CHUNK_Z + z, host byte order).
 *   A chunk changed since it was loaded (SetBlockAt/SetStateAt) is saved again when it is removed
 *   and at Exit/ExitApp, when saveTerrain is set. SaveChunk always writes (when saveTerrain).
 *
 * Events (listener codes)
 *   ChunkDelegate(e, chunk): 0 = added (filled and ready), 1 = removed (before it is freed).
 *   BlockDelegate(e, x, y, z) world cell: 0 = block added/replaced (new id != 0),
 *     1 = block removed (set to air). SetBlockAt fires it on a ready chunk when the id changes;
 *     CallBlockListener(e,x,y,z) forwards e unchanged.
 *   WorldDelegate(e): 0 = started (Start), 1 = exiting (Exit/ExitApp, before chunks are freed).
 *
 * Meshes
 *   Nothing is meshed. A mesh-data record has 0 vertices and 0 indices in each of its 3 parts
 *   (0 opaque, 1 alpha-test/liquid, 2 transparent). One record per chunk is queued for PopMesh
 *   when the chunk is added or changed (at most one pending per chunk; dropped when the chunk
 *   is removed); the caller frees it with ReleaseMeshData. A graphic receiver given through
 *   RegisterGraphic or AddFunction(1, fn) is also called synchronously on add/change with the
 *   chunk origin and a temporary record. GenerateCustomMesh and GenerateCloud call their
 *   receiver once, synchronously, with a temporary empty record freed after the call.
 *   Bounds are local: (0,0,0)-(16,128,16) for a chunk, (0,0,0)-(sx,sy,sz) for a custom mesh,
 *   (0,0,0)-(size,1,size) for a cloud.
 *
 * WebP: there is no decoder. GetImageSize answers 1x1 and GetImage writes one white pixel
 * (4 floats 1,1,1,1, a Unity Color).
 *
 * The rest (curves, noise, trees, models, prefabs' uv/models, atlas, water uv, guide mode, debug
 * hooks) is stored and otherwise unused; version 1; heap size = bytes held by chunks;
 * CPUBenchmark times a small integer loop.
 */
#define _POSIX_C_SOURCE 200809L
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <time.h>
#include <pthread.h>
#include <sys/stat.h>
#include <sys/types.h>

#define EXPORT __attribute__((visibility("default")))

#define CHUNK_X 16
#define CHUNK_Y 128
#define CHUNK_Z 16
#define CHUNK_CELLS (CHUNK_X * CHUNK_Y * CHUNK_Z)
#define IDX(x, y, z) (((x) * CHUNK_Y + (y)) * CHUNK_Z + (z))

enum { CHUNK_ADDED = 0, CHUNK_REMOVED = 1 };
enum { BLOCK_ADDED = 0, BLOCK_REMOVED = 1 };
enum { WORLD_STARTED = 0, WORLD_EXITING = 1 };

typedef struct { int x, y; } V2i;
typedef struct { int x, y, z; } V3i;
typedef struct { float x, y; } Vec2;
typedef struct { float x, y, z; } Vec3;

typedef void (*Generator)(void *chunk, int x, int y);
typedef void (*GraphicReceiver)(V2i xy, void *data);
typedef void (*BlockDelegate)(int e, int x, int y, int z);
typedef void (*WorldDelegate)(int e);
typedef void (*ChunkDelegate)(int e, void *chunk);

typedef struct {
    const char *persistentDataPath;
    const char *worldName;
    Generator generatorFunc;
    int saveTerrain; /* BOOL */
} WorldConfig;

/* Buffers PeekMesh would fill; never written, since every mesh is empty. */
typedef struct {
    Vec3 *vertices;
    Vec3 *normals;
    Vec2 *uv;
    uint32_t *colors; /* Color32 */
    int *indices;
} MeshPtr;

typedef struct Chunk {
    int x, z; /* origin */
    int ready, active, dirty;
    struct Chunk *next; /* hash bucket */
    uint8_t blocks[CHUNK_CELLS];
    int32_t states[CHUNK_CELLS];
} Chunk;

typedef struct MeshData {
    V3i pos;
    Vec3 min, max;
    struct MeshData *next; /* queue */
} MeshData;

typedef struct {
    float t, v, in, out;
} Key;
typedef struct {
    int count, cap;
    Key *keys;
} Curve;

typedef struct Tree {
    int model, weight;
    V3i center;
    Curve curve;
    struct Tree *next;
} Tree;

typedef struct {
    int sx, sy, sz;
    uint8_t *data;
} Model;

typedef struct {
    int set, state, modelCount;
    float uv[12];
    int *models;
} Prefab;

/* ---- state ---- */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
#define LOCK() pthread_mutex_lock(&lock)
#define UNLOCK() pthread_mutex_unlock(&lock)

#define BUCKETS 1024
static Chunk *table[BUCKETS];
static int chunkCount;

static MeshData *queueHead, *queueTail;
static int queueSize;

static char *dataPath, *worldName;
static Generator configGenerator, setGenerator;
static int saveTerrain;

static uint8_t *volume;
static int volX, volY, volZ;

static BlockDelegate blockListener, blockListener2;
static WorldDelegate worldListener;
static ChunkDelegate chunkListener;
static GraphicReceiver graphic, renderer;

static Prefab prefabs[256];
static Curve generatorCurves[2];
static float generatorNoise[16];
static Tree *trees;
static float treeGlobal;
static Model *models;
static int modelCount, modelCap;
static float waterUV[4];
static int guideMode;
static V2i centerChunk;
static int atlasCount;
static void *debugLog, *debugExp;

/* ---- helpers ---- */
static int floorTo(int v, int n) { return v >= 0 ? v / n * n : -((-v + n - 1) / n) * n; }

static unsigned bucket(int x, int z) {
    return ((unsigned)(x / CHUNK_X) * 73856093u ^ (unsigned)(z / CHUNK_Z) * 19349663u) % BUCKETS;
}

static Chunk *find(int ox, int oz) {
    Chunk *c;
    for (c = table[bucket(ox, oz)]; c; c = c->next)
        if (c->x == ox && c->z == oz) return c;
    return NULL;
}

/* A pointer handed out earlier that is still a loaded chunk (a stale one is not read). */
static int valid(Chunk *p) {
    Chunk *c;
    int i;
    if (!p) return 0;
    for (i = 0; i < BUCKETS; i++)
        for (c = table[i]; c; c = c->next)
            if (c == p) return 1;
    return 0;
}

static int inChunk(int x, int y, int z) {
    return x >= 0 && x < CHUNK_X && y >= 0 && y < CHUNK_Y && z >= 0 && z < CHUNK_Z;
}

static int32_t stateOf(int id) { return id == 0 ? 0 : prefabs[id & 255].state; }

static char *dupstr(const char *s) {
    char *r;
    if (!s) return NULL;
    r = malloc(strlen(s) + 1);
    if (r) strcpy(r, s);
    return r;
}

static int mkdirs(const char *path) {
    char buf[4096];
    size_t i, n = strlen(path);
    if (n == 0 || n >= sizeof buf) return -1;
    memcpy(buf, path, n + 1);
    for (i = 1; i <= n; i++) {
        if (buf[i] == '/' || buf[i] == 0) {
            char c = buf[i];
            buf[i] = 0;
            if (mkdir(buf, 0777) != 0 && errno != EEXIST) return -1;
            buf[i] = c;
        }
    }
    return 0;
}

static int chunkFile(char *out, size_t n, int ox, int oz) {
    if (!dataPath || !worldName) return 0;
    snprintf(out, n, "%s/%s/chunk_%d_%d.dat", dataPath, worldName, ox, oz);
    return 1;
}

static int writeChunk(Chunk *c) {
    char dir[4096], path[4200];
    FILE *f;
    int ok;
    if (!saveTerrain || !dataPath || !worldName) return 0;
    snprintf(dir, sizeof dir, "%s/%s", dataPath, worldName);
    if (mkdirs(dir) != 0) return 0;
    chunkFile(path, sizeof path, c->x, c->z);
    f = fopen(path, "wb");
    if (!f) return 0;
    ok = fwrite("MCC1", 1, 4, f) == 4 && fwrite(&c->x, sizeof(int), 1, f) == 1 &&
         fwrite(&c->z, sizeof(int), 1, f) == 1 &&
         fwrite(c->blocks, 1, CHUNK_CELLS, f) == CHUNK_CELLS &&
         fwrite(c->states, sizeof(int32_t), CHUNK_CELLS, f) == CHUNK_CELLS;
    if (fclose(f) != 0) ok = 0;
    if (ok) c->dirty = 0;
    return ok;
}

static int readChunk(Chunk *c) {
    char path[4200], magic[4];
    int ox, oz, ok;
    FILE *f;
    if (!saveTerrain || !chunkFile(path, sizeof path, c->x, c->z)) return 0;
    f = fopen(path, "rb");
    if (!f) return 0;
    ok = fread(magic, 1, 4, f) == 4 && memcmp(magic, "MCC1", 4) == 0 &&
         fread(&ox, sizeof(int), 1, f) == 1 && fread(&oz, sizeof(int), 1, f) == 1 &&
         ox == c->x && oz == c->z && fread(c->blocks, 1, CHUNK_CELLS, f) == CHUNK_CELLS &&
         fread(c->states, sizeof(int32_t), CHUNK_CELLS, f) == CHUNK_CELLS;
    fclose(f);
    return ok;
}

#define IMMORTAL (1 << 12)

static void fill(Chunk *c) {
    int x, y, z;
    for (x = 0; x < CHUNK_X; x++)
        for (y = 0; y < CHUNK_Y; y++)
            for (z = 0; z < CHUNK_Z; z++) {
                int id = 0;
                if (volume) {
                    int wx = c->x + x, wz = c->z + z;
                    if (wx >= 0 && wx < volX && y < volY && wz >= 0 && wz < volZ)
                        id = volume[((size_t)wx * volY + y) * volZ + wz];
                } else {
                    id = y == 0 ? 17 : y <= 3 ? 3 : y == 4 ? 1 : 0;
                }
                c->blocks[IDX(x, y, z)] = (uint8_t)id;
                c->states[IDX(x, y, z)] = stateOf(id) | (y == 0 && id == 17 ? IMMORTAL : 0);
            }
}

static MeshData *newMesh(int x, int z, Vec3 max) {
    MeshData *m = calloc(1, sizeof *m);
    if (!m) return NULL;
    m->pos.x = x;
    m->pos.z = z;
    m->max = max;
    return m;
}

static Vec3 chunkBounds(void) {
    Vec3 v = {CHUNK_X, CHUNK_Y, CHUNK_Z};
    return v;
}

/* Under lock: queue one record for the chunk at (ox,oz) unless one is pending. */
static void queueMesh(int ox, int oz) {
    MeshData *m;
    for (m = queueHead; m; m = m->next)
        if (m->pos.x == ox && m->pos.z == oz) return;
    m = newMesh(ox, oz, chunkBounds());
    if (!m) return;
    if (queueTail) queueTail->next = m; else queueHead = m;
    queueTail = m;
    queueSize++;
}

/* Under lock: drop pending records of the chunk at (ox,oz). */
static void dropMesh(int ox, int oz) {
    MeshData **p = &queueHead, *m;
    queueTail = NULL;
    while ((m = *p)) {
        if (m->pos.x == ox && m->pos.z == oz) {
            *p = m->next;
            free(m);
            queueSize--;
        } else {
            queueTail = m;
            p = &m->next;
        }
    }
}

/* Without lock: hand an empty mesh of a chunk to the registered receivers. */
static void sendGraphic(int ox, int oz) {
    GraphicReceiver g, r;
    LOCK();
    g = graphic;
    r = renderer;
    UNLOCK();
    if (g || r) {
        MeshData *m = newMesh(ox, oz, chunkBounds());
        V2i p = {ox, oz};
        if (!m) return;
        if (g) g(p, m);
        if (r && r != g) r(p, m);
        free(m);
    }
}

static void freeAll(void) {
    int i;
    MeshData *m;
    for (i = 0; i < BUCKETS; i++) {
        Chunk *c = table[i];
        while (c) {
            Chunk *n = c->next;
            free(c);
            c = n;
        }
        table[i] = NULL;
    }
    chunkCount = 0;
    while ((m = queueHead)) {
        queueHead = m->next;
        free(m);
    }
    queueTail = NULL;
    queueSize = 0;
    free(volume);
    volume = NULL;
    volX = volY = volZ = 0;
}

/* ---- lifecycle ---- */
EXPORT void SetConfig(WorldConfig config) {
    LOCK();
    free(dataPath);
    free(worldName);
    dataPath = dupstr(config.persistentDataPath);
    worldName = dupstr(config.worldName);
    configGenerator = config.generatorFunc;
    saveTerrain = config.saveTerrain != 0;
    UNLOCK();
}

EXPORT void Init(void) {}

EXPORT void AddFunction(int tag, void *fn) {
    LOCK();
    if (tag == 1) renderer = (GraphicReceiver)fn;
    UNLOCK();
}

EXPORT void Start(void) {
    WorldDelegate w;
    LOCK();
    w = worldListener;
    UNLOCK();
    if (w) w(WORLD_STARTED);
}

EXPORT void Tick(void) {}
EXPORT void EveryTick(void) {}
EXPORT void LateUpdate(void) {}
EXPORT void FixedUpdate(void) {}
EXPORT void WaitLoadingFinish(void) {}

EXPORT void Exit(void) {
    WorldDelegate w;
    int i;
    LOCK();
    w = worldListener;
    UNLOCK();
    if (w) w(WORLD_EXITING);
    LOCK();
    if (saveTerrain)
        for (i = 0; i < BUCKETS; i++) {
            Chunk *c;
            for (c = table[i]; c; c = c->next)
                if (c->dirty) writeChunk(c);
        }
    freeAll();
    /* The managed delegates may not outlive the world that registered them. */
    blockListener = blockListener2 = NULL;
    worldListener = NULL;
    chunkListener = NULL;
    graphic = renderer = NULL;
    UNLOCK();
}

EXPORT void ExitApp(void) { Exit(); }

EXPORT void DebugTool(void *log, void *exp) {
    debugLog = log;
    debugExp = exp;
}

EXPORT int GetLibVersion(void) { return 1; }

EXPORT int GetHeapSize(void) {
    long n;
    LOCK();
    n = (long)chunkCount * (long)sizeof(Chunk) + (long)queueSize * (long)sizeof(MeshData);
    UNLOCK();
    return n > 0x7fffffff ? 0x7fffffff : (int)n;
}

EXPORT int isSaving(void) { return 0; }

EXPORT int CPUBenchmark(void) {
    struct timespec a, b;
    volatile uint32_t h = 2166136261u;
    uint32_t i;
    double ms;
    clock_gettime(CLOCK_MONOTONIC, &a);
    for (i = 0; i < 4000000u; i++) h = (h ^ i) * 16777619u;
    clock_gettime(CLOCK_MONOTONIC, &b);
    ms = (b.tv_sec - a.tv_sec) * 1e3 + (b.tv_nsec - a.tv_nsec) / 1e6;
    return ms > 0 ? (int)(4000.0 / ms) : 1000000; /* thousands of iterations per ms */
}

EXPORT void SetGuideMode(int mode) { guideMode = mode != 0; }

EXPORT void SetWorldData(const uint8_t *bytes, int sx, int sy, int sz) {
    LOCK();
    free(volume);
    volume = NULL;
    volX = volY = volZ = 0;
    if (bytes && sx > 0 && sy > 0 && sz > 0) {
        size_t n = (size_t)sx * sy * sz;
        volume = malloc(n);
        if (volume) {
            memcpy(volume, bytes, n);
            volX = sx;
            volY = sy;
            volZ = sz;
        }
    }
    UNLOCK();
}

/* ---- chunks ---- */
EXPORT void *AddChunk(int x, int y) {
    int ox = floorTo(x, CHUNK_X), oz = floorTo(y, CHUNK_Z), loaded;
    Chunk *c;
    Generator gen;
    ChunkDelegate cl;
    LOCK();
    c = find(ox, oz);
    if (c) {
        UNLOCK();
        return c;
    }
    c = calloc(1, sizeof *c);
    if (!c) {
        UNLOCK();
        return NULL;
    }
    c->x = ox;
    c->z = oz;
    c->active = 1;
    loaded = readChunk(c);
    if (!loaded) fill(c);
    c->next = table[bucket(ox, oz)];
    table[bucket(ox, oz)] = c;
    chunkCount++;
    gen = configGenerator ? configGenerator : setGenerator;
    UNLOCK();
    if (!loaded && gen) gen(c, ox, oz);
    LOCK();
    c->dirty = 0;
    c->ready = 1;
    queueMesh(ox, oz);
    cl = chunkListener;
    UNLOCK();
    if (cl) cl(CHUNK_ADDED, c);
    sendGraphic(ox, oz);
    return c;
}

EXPORT void RemoveChunk(void *chunk) {
    Chunk *c = chunk, **p;
    ChunkDelegate cl;
    LOCK();
    if (!valid(c)) {
        UNLOCK();
        return;
    }
    cl = chunkListener;
    UNLOCK();
    if (cl) cl(CHUNK_REMOVED, c);
    LOCK();
    for (p = &table[bucket(c->x, c->z)]; *p; p = &(*p)->next)
        if (*p == c) {
            *p = c->next;
            chunkCount--;
            if (saveTerrain && c->dirty) writeChunk(c);
            dropMesh(c->x, c->z);
            free(c);
            break;
        }
    UNLOCK();
}

EXPORT void *GetChunk(int x, int y, int z) {
    Chunk *c;
    (void)y;
    LOCK();
    c = find(floorTo(x, CHUNK_X), floorTo(z, CHUNK_Z));
    UNLOCK();
    return c;
}

EXPORT void SaveChunk(int x, int y) {
    Chunk *c;
    LOCK();
    c = find(floorTo(x, CHUNK_X), floorTo(y, CHUNK_Z));
    if (c) writeChunk(c);
    UNLOCK();
}

EXPORT int GetChunkActive(void *chunk) {
    Chunk *c = chunk;
    return c ? c->active : 0;
}

EXPORT void SetChunkActive(void *chunk, int active) {
    Chunk *c = chunk;
    if (c) c->active = active;
}

EXPORT int GetChunkReady(void *chunk) {
    Chunk *c = chunk;
    return c ? c->ready : 0;
}

EXPORT void GetChunkPosition(void *chunk, V2i *pos) {
    Chunk *c = chunk;
    if (!pos) return;
    pos->x = c ? c->x : 0;
    pos->y = c ? c->z : 0;
}

EXPORT void SetCenterChunk(int x, int y) {
    centerChunk.x = floorTo(x, CHUNK_X);
    centerChunk.y = floorTo(y, CHUNK_Z);
}

EXPORT void CalcLight(int x, int y) { (void)x; (void)y; }
EXPORT void UpdateArea(int x, int y, int range) { (void)x; (void)y; (void)range; }

/* ---- blocks ---- */
EXPORT int GetBlockAt(void *chunk, int x, int y, int z) {
    Chunk *c = chunk;
    if (!c || !inChunk(x, y, z)) return 0;
    return c->blocks[IDX(x, y, z)];
}

EXPORT void SetBlockAt(void *chunk, int x, int y, int z, int block) {
    Chunk *c = chunk;
    BlockDelegate b1, b2;
    int old, ready, wx, wz;
    if (!c || !inChunk(x, y, z)) return;
    block &= 255;
    LOCK();
    old = c->blocks[IDX(x, y, z)];
    c->blocks[IDX(x, y, z)] = (uint8_t)block;
    c->states[IDX(x, y, z)] = stateOf(block);
    ready = c->ready;
    wx = c->x + x;
    wz = c->z + z;
    if (old != block) {
        c->dirty = 1;
        if (ready) queueMesh(c->x, c->z);
    }
    b1 = blockListener;
    b2 = blockListener2;
    UNLOCK();
    if (!ready || old == block) return;
    if (b1) b1(block ? BLOCK_ADDED : BLOCK_REMOVED, wx, y, wz);
    if (b2 && b2 != b1) b2(block ? BLOCK_ADDED : BLOCK_REMOVED, wx, y, wz);
    sendGraphic(c->x, c->z);
}

EXPORT int GetStateAt(void *chunk, int x, int y, int z) {
    Chunk *c = chunk;
    if (!c || !inChunk(x, y, z)) return 0;
    return c->states[IDX(x, y, z)];
}

EXPORT void SetStateAt(void *chunk, int x, int y, int z, int state) {
    Chunk *c = chunk;
    if (!c || !inChunk(x, y, z)) return;
    LOCK();
    if (c->states[IDX(x, y, z)] != state) {
        c->states[IDX(x, y, z)] = state;
        c->dirty = 1;
        if (c->ready) queueMesh(c->x, c->z);
    }
    UNLOCK();
}

EXPORT void CallBlockListener(int type, int x, int y, int z) {
    BlockDelegate b1, b2;
    LOCK();
    b1 = blockListener;
    b2 = blockListener2;
    UNLOCK();
    if (b1) b1(type, x, y, z);
    if (b2 && b2 != b1) b2(type, x, y, z);
}

/* The pointer is taken to have the BlockDelegate shape. */
EXPORT void SetBlockListener(void *listener) {
    LOCK();
    blockListener2 = (BlockDelegate)listener;
    UNLOCK();
}

EXPORT void SetListener(BlockDelegate b, WorldDelegate w, ChunkDelegate c) {
    LOCK();
    blockListener = b;
    worldListener = w;
    chunkListener = c;
    UNLOCK();
}

/* ---- prefabs, atlas ---- */
EXPORT void AddPrefab(int id, const float *uv12, int state, int modelCount_, const int *models_) {
    Prefab *p;
    if (id < 0 || id > 255) return;
    LOCK();
    p = &prefabs[id];
    p->set = 1;
    p->state = state;
    if (uv12) memcpy(p->uv, uv12, sizeof p->uv); else memset(p->uv, 0, sizeof p->uv);
    free(p->models);
    p->models = NULL;
    p->modelCount = 0;
    if (models_ && modelCount_ > 0) {
        p->models = malloc(sizeof(int) * (size_t)modelCount_);
        if (p->models) {
            memcpy(p->models, models_, sizeof(int) * (size_t)modelCount_);
            p->modelCount = modelCount_;
        }
    }
    UNLOCK();
}

EXPORT void AddAtlas(int atlasId, int sum, const Vec2 *uv, const Vec2 *size) {
    (void)atlasId; (void)sum; (void)uv; (void)size;
    atlasCount++;
}

EXPORT void SetWaterUV(float x, float y, float w, float h) {
    waterUV[0] = x; waterUV[1] = y; waterUV[2] = w; waterUV[3] = h;
}

/* ---- meshes ---- */
EXPORT void RegisterGraphic(GraphicReceiver receiver) {
    LOCK();
    graphic = receiver;
    UNLOCK();
}

EXPORT int GetUpdateMeshSize(void) {
    int n;
    LOCK();
    n = queueSize;
    UNLOCK();
    return n;
}

EXPORT void *PopMesh(void) {
    MeshData *m;
    LOCK();
    m = queueHead;
    if (m) {
        queueHead = m->next;
        if (!queueHead) queueTail = NULL;
        m->next = NULL;
        queueSize--;
    }
    UNLOCK();
    return m;
}

EXPORT void GetMeshPosition(void *data, V3i *xyz) {
    MeshData *m = data;
    if (!xyz) return;
    if (m) *xyz = m->pos; else xyz->x = xyz->y = xyz->z = 0;
}

EXPORT void ReleaseMeshData(void *data) { free(data); }

EXPORT int GetVertexCount(void *data, int i) { (void)data; (void)i; return 0; }

EXPORT int PeekMesh(void *data, int i, MeshPtr ptr) { (void)data; (void)i; (void)ptr; return 0; }

EXPORT void GetMeshBounds(void *data, int i, Vec3 *min, Vec3 *max) {
    MeshData *m = data;
    Vec3 zero = {0, 0, 0};
    (void)i;
    if (min) *min = m ? m->min : zero;
    if (max) *max = m ? m->max : zero;
}

EXPORT void GenerateCustomMesh(const uint8_t *blocks, int sx, int sy, int sz, GraphicReceiver receiver) {
    Vec3 b = {(float)sx, (float)sy, (float)sz};
    V2i p = {0, 0};
    MeshData *m;
    (void)blocks;
    if (!receiver) return;
    m = newMesh(0, 0, b);
    if (!m) return;
    receiver(p, m);
    free(m);
}

EXPORT void GenerateCloud(V2i pos, int size, float freq, float threshold, GraphicReceiver receiver) {
    Vec3 b = {(float)size, 1.0f, (float)size};
    MeshData *m;
    (void)freq; (void)threshold;
    if (!receiver) return;
    m = newMesh(pos.x, pos.y, b);
    if (!m) return;
    receiver(pos, m);
    free(m);
}

/* ---- WebP (no decoder) ---- */
EXPORT void GetImageSize(const uint8_t *data, int len, int *w, int *h) {
    (void)data; (void)len;
    if (w) *w = 1;
    if (h) *h = 1;
}

EXPORT void GetImage(const uint8_t *data, int len, void *out) {
    float *px = out;
    (void)data; (void)len;
    if (px) px[0] = px[1] = px[2] = px[3] = 1.0f;
}

/* ---- generator, curves, trees, models ---- */
EXPORT void SetGenerator(Generator g) {
    LOCK();
    setGenerator = g;
    UNLOCK();
}

EXPORT void *GetGeneratorCurve(int i) {
    if (i < 0 || i >= 2) return NULL;
    return &generatorCurves[i];
}

EXPORT void AddCurveKey(void *curve, float t, float v, float inTan, float outTan) {
    Curve *c = curve;
    if (!c) return;
    LOCK();
    if (c->count == c->cap) {
        int cap = c->cap ? c->cap * 2 : 8;
        Key *k = realloc(c->keys, sizeof(Key) * (size_t)cap);
        if (!k) {
            UNLOCK();
            return;
        }
        c->keys = k;
        c->cap = cap;
    }
    c->keys[c->count].t = t;
    c->keys[c->count].v = v;
    c->keys[c->count].in = inTan;
    c->keys[c->count].out = outTan;
    c->count++;
    UNLOCK();
}

EXPORT void SetGeneratorNoise(int i, float f) {
    if (i >= 0 && i < 16) generatorNoise[i] = f;
}

EXPORT void SetTreeGlobal(float v) { treeGlobal = v; }

EXPORT void *AddTreeModel(int modelId, int weight, V3i center) {
    Tree *t = calloc(1, sizeof *t);
    if (!t) return NULL;
    t->model = modelId;
    t->weight = weight;
    t->center = center;
    LOCK();
    t->next = trees;
    trees = t;
    UNLOCK();
    return &t->curve;
}

EXPORT int AddModel(const uint8_t *blocks, int sx, int sy, int sz) {
    size_t n;
    int id = -1;
    if (sx < 0 || sy < 0 || sz < 0) return -1;
    n = (size_t)sx * sy * sz;
    LOCK();
    if (modelCount == modelCap) {
        int cap = modelCap ? modelCap * 2 : 8;
        Model *m = realloc(models, sizeof(Model) * (size_t)cap);
        if (!m) goto done;
        models = m;
        modelCap = cap;
    }
    models[modelCount].sx = sx;
    models[modelCount].sy = sy;
    models[modelCount].sz = sz;
    models[modelCount].data = n ? malloc(n) : NULL;
    if (n && !models[modelCount].data) goto done;
    if (n) {
        if (blocks) memcpy(models[modelCount].data, blocks, n);
        else memset(models[modelCount].data, 0, n);
    }
    id = modelCount++;
done:
    UNLOCK();
    return id;
}
