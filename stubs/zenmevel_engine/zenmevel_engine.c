/*
 * Stand-in for the native file index engine (libzenmevel_engine) that the uniffi binding in
 * Zenmevel/src/uniffi/zenmevel_engine calls. Plain C, no dependencies beyond libc/pthread.
 * It answers the contract version and checksums the binding checks at load, allocates and frees
 * buffers, encodes errors as the binding reads them, and does the calls the program reaches on
 * real folders: a source is walked from its root into an in-memory table (NTFS volumes are walked
 * the same way), searched by case-insensitive keyword (or subsequence) match on names, filtered,
 * sorted and paged per session, counted into facets and described as diagnostics text.
 * Wire: big-endian ints, bool as one byte, Option as a one-byte tag, Vec as i32 count,
 * enums as i32 ordinal + 1, strings inside records as i32 length + UTF-8, whole-buffer strings raw.
 * Options it cannot honour (volume handles, update schedules, idle-only updates) are accepted
 * and ignored; indexing runs synchronously when a source is added, so waits return at once.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <pthread.h>
#include <regex.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>

typedef struct { uint64_t capacity; uint64_t len; uint8_t *data; } RustBuffer;
typedef struct { int8_t code; RustBuffer error_buf; } RustCallStatus;
typedef struct { int32_t len; const uint8_t *data; } ForeignBytes;

/* ---- buffers ---- */

static RustBuffer rb_alloc(uint64_t size) {
    RustBuffer b;
    b.capacity = size;
    b.len = 0;
    b.data = malloc(size ? size : 1);
    return b;
}

RustBuffer ffi_zenmevel_engine_rustbuffer_alloc(uint64_t size, RustCallStatus *st) { (void)st; return rb_alloc(size); }
void ffi_zenmevel_engine_rustbuffer_free(RustBuffer b, RustCallStatus *st) { (void)st; free(b.data); }
RustBuffer ffi_zenmevel_engine_rustbuffer_from_bytes(ForeignBytes fb, RustCallStatus *st) {
    (void)st;
    RustBuffer b = rb_alloc((uint64_t)fb.len);
    if (fb.len > 0) memcpy(b.data, fb.data, (size_t)fb.len);
    b.len = (uint64_t)fb.len;
    return b;
}
RustBuffer ffi_zenmevel_engine_rustbuffer_reserve(RustBuffer b, uint64_t extra, RustCallStatus *st) {
    (void)st;
    if (b.capacity - b.len < extra) {
        b.capacity = b.len + extra;
        b.data = realloc(b.data, b.capacity ? b.capacity : 1);
    }
    return b;
}

/* ---- contract ---- */

uint32_t ffi_zenmevel_engine_uniffi_contract_version(void) { return 26; }
#define CHECKSUM(name, value) uint16_t uniffi_zenmevel_engine_checksum_##name(void) { return value; }
CHECKSUM(func_get_version, 16942)
CHECKSUM(method_zenmevelengine_add_folder_source, 31450)
CHECKSUM(method_zenmevelengine_add_folder_source_with_options, 1134)
CHECKSUM(method_zenmevelengine_add_ntfs_source, 43237)
CHECKSUM(method_zenmevelengine_add_ntfs_source_with_options, 39257)
CHECKSUM(method_zenmevelengine_add_persisted_source, 47588)
CHECKSUM(method_zenmevelengine_cancel_request, 64718)
CHECKSUM(method_zenmevelengine_dump_sources_raw, 7778)
CHECKSUM(method_zenmevelengine_get_facet_summary, 58967)
CHECKSUM(method_zenmevelengine_get_indexer_diagnostics, 32292)
CHECKSUM(method_zenmevelengine_get_search_results, 36313)
CHECKSUM(method_zenmevelengine_get_source_debug_infos, 18928)
CHECKSUM(method_zenmevelengine_get_source_infos, 56267)
CHECKSUM(method_zenmevelengine_get_tree, 58954)
CHECKSUM(method_zenmevelengine_open_session, 9091)
CHECKSUM(method_zenmevelengine_poll_source, 25014)
CHECKSUM(method_zenmevelengine_rebuild_folder_source, 17197)
CHECKSUM(method_zenmevelengine_rebuild_ntfs_source, 53801)
CHECKSUM(method_zenmevelengine_release_session, 61818)
CHECKSUM(method_zenmevelengine_remove_source, 45899)
CHECKSUM(method_zenmevelengine_save_sources, 56533)
CHECKSUM(method_zenmevelengine_search, 26376)
CHECKSUM(method_zenmevelengine_set_tree_scope, 57928)
CHECKSUM(method_zenmevelengine_shutdown, 37022)
CHECKSUM(method_zenmevelengine_update_folder_source_options, 6876)
CHECKSUM(method_zenmevelengine_update_priority_rules, 27078)
CHECKSUM(method_zenmevelengine_wait_for_source_ids, 50631)
CHECKSUM(method_zenmevelengine_wait_for_sources, 19090)
CHECKSUM(constructor_zenmevelengine_new, 14429)

uint32_t uniffi_zenmevel_engine_fn_func_get_version(RustCallStatus *st) { (void)st; return 1; }

/* ---- writer ---- */

typedef struct { uint8_t *data; size_t len, cap; } Out;

static void out_put(Out *o, const void *p, size_t n) {
    if (o->len + n > o->cap) {
        o->cap = (o->len + n) * 2 + 64;
        o->data = realloc(o->data, o->cap);
    }
    memcpy(o->data + o->len, p, n);
    o->len += n;
}
static void w_u8(Out *o, uint8_t v) { out_put(o, &v, 1); }
static void w_i32(Out *o, int32_t v) {
    uint8_t b[4] = { (uint8_t)(v >> 24), (uint8_t)(v >> 16), (uint8_t)(v >> 8), (uint8_t)v };
    out_put(o, b, 4);
}
static void w_u64(Out *o, uint64_t v) { w_i32(o, (int32_t)(v >> 32)); w_i32(o, (int32_t)v); }
static void w_str(Out *o, const char *s) { int32_t n = (int32_t)strlen(s); w_i32(o, n); out_put(o, s, (size_t)n); }
static void w_opt_str(Out *o, const char *s) { if (!s) { w_u8(o, 0); return; } w_u8(o, 1); w_str(o, s); }
static RustBuffer out_buffer(Out *o) {
    RustBuffer b;
    b.data = o->data ? o->data : malloc(1);
    b.len = o->len;
    b.capacity = o->cap;
    return b;
}
/* ---- reader ---- */

typedef struct { const uint8_t *p; size_t len, pos; int bad; } In;

static In in_of(RustBuffer b) { In r = { b.data, (size_t)b.len, 0, 0 }; return r; }
static int in_need(In *r, size_t n) { if (r->pos + n > r->len) { r->bad = 1; return 0; } return 1; }
static uint8_t r_u8(In *r) { return in_need(r, 1) ? r->p[r->pos++] : 0; }
static int32_t r_i32(In *r) {
    if (!in_need(r, 4)) return 0;
    const uint8_t *b = r->p + r->pos;
    r->pos += 4;
    return (int32_t)(((uint32_t)b[0] << 24) | ((uint32_t)b[1] << 16) | ((uint32_t)b[2] << 8) | b[3]);
}
static uint64_t r_u64(In *r) { uint64_t hi = (uint32_t)r_i32(r); return (hi << 32) | (uint32_t)r_i32(r); }
static char *r_str(In *r) {
    int32_t n = r_i32(r);
    if (n < 0 || !in_need(r, (size_t)n)) return strdup("");
    char *s = malloc((size_t)n + 1);
    memcpy(s, r->p + r->pos, (size_t)n);
    s[n] = 0;
    r->pos += (size_t)n;
    return s;
}
static char *r_opt_str(In *r) { return r_u8(r) ? r_str(r) : NULL; }
static int r_opt_u64(In *r, uint64_t *v) { if (!r_u8(r)) return 0; *v = r_u64(r); return 1; }
static char *raw_str(RustBuffer b) {
    char *s = malloc((size_t)b.len + 1);
    if (b.len) memcpy(s, b.data, (size_t)b.len);
    s[b.len] = 0;
    free(b.data);
    return s;
}

/* The program hands paths in Windows form ('\\' separators); this host's folders use '/'. */
static char *slashes(char *s) {
    for (char *p = s; p && *p; p++) if (*p == '\\') *p = '/';
    return s;
}

typedef struct { char **items; int count; } StrList;
static StrList path_list(StrList l) {
    for (int i = 0; i < l.count; i++) slashes(l.items[i]);
    return l;
}
static StrList r_str_list(In *r) {
    StrList l;
    l.count = r_i32(r);
    if (l.count < 0 || r->bad) l.count = 0;
    l.items = calloc((size_t)l.count + 1, sizeof(char *));
    for (int i = 0; i < l.count; i++) l.items[i] = r_str(r);
    return l;
}
static void free_str_list(StrList *l) {
    for (int i = 0; i < l->count; i++) free(l->items[i]);
    free(l->items);
    l->items = NULL;
    l->count = 0;
}

/* ---- errors ---- */

enum { ERR_TEXT = 1, ERR_EMPTY = 2, ERR_UNIT = 3, ERR_NUMBER = 4, ERR_LABEL = 7 };

static void set_error(RustCallStatus *st, int tag, const char *text, uint64_t number) {
    Out o = {0};
    w_i32(&o, tag);
    if (tag == ERR_TEXT || tag == ERR_LABEL) w_str(&o, text ? text : "");
    if (tag == ERR_NUMBER) w_u64(&o, number);
    st->code = 1;
    st->error_buf = out_buffer(&o);
}

/* ---- index ---- */

enum { KIND_FOLDER = 0, KIND_NTFS = 1 };
enum { STATE_PENDING = 0, STATE_INDEXING = 1, STATE_READY = 2, STATE_ERROR = 3 };
enum { PRIO_IGNORED = 1, PRIO_LOW = 2, PRIO_NORMAL = 3, PRIO_HIGH = 4 }; /* wire values */

typedef struct { char *path; const char *name; int is_folder; uint64_t size; uint64_t mtime_ms; } Entry;
typedef struct {
    char *id, *root, *last_error;
    int kind, state;
    Entry *entries;
    int count, cap;
} Source;
typedef struct { int level; char *text; } Note;
typedef struct { int level; regex_t re; int folders, files; } NameRule;
typedef struct { Source *src; int idx; int match; uint64_t combined; } Hit;
typedef struct { char *id; uint64_t cursor; Hit *hits; int count; } Session;

typedef struct {
    pthread_mutex_t lock;
    char *data_dir;
    Source *sources; int source_count;
    Session *sessions; int session_count;
    Note *folder_rules; int folder_rule_count;
    NameRule *name_rules; int name_rule_count;
    int hidden_level; /* level for dotfiles from the attribute rules; 0 = none */
    StrList excluded;
    uint64_t next_cursor;
} Engine;

static pthread_mutex_t cancel_lock = PTHREAD_MUTEX_INITIALIZER;
static char *cancelled_request;

static void add_entry(Source *s, const char *path, int is_folder, const struct stat *sb) {
    if (s->count == s->cap) {
        s->cap = s->cap ? s->cap * 2 : 256;
        s->entries = realloc(s->entries, (size_t)s->cap * sizeof(Entry));
    }
    Entry *e = &s->entries[s->count++];
    e->path = strdup(path);
    const char *slash = strrchr(e->path, '/');
    e->name = slash ? slash + 1 : e->path;
    e->is_folder = is_folder;
    e->size = is_folder ? 0 : (uint64_t)sb->st_size;
    e->mtime_ms = (uint64_t)sb->st_mtim.tv_sec * 1000u + (uint64_t)(sb->st_mtim.tv_nsec / 1000000);
}

static void walk(Source *s, const char *dir) {
    DIR *d = opendir(dir);
    if (!d) return;
    struct dirent *de;
    while ((de = readdir(d))) {
        if (!strcmp(de->d_name, ".") || !strcmp(de->d_name, "..")) continue;
        size_t n = strlen(dir) + strlen(de->d_name) + 2;
        char *path = malloc(n);
        snprintf(path, n, "%s%s%s", dir, dir[strlen(dir) - 1] == '/' ? "" : "/", de->d_name);
        struct stat sb;
        if (lstat(path, &sb) == 0) {
            int is_dir = S_ISDIR(sb.st_mode);
            add_entry(s, path, is_dir, &sb);
            if (is_dir) walk(s, path);
        }
        free(path);
    }
    closedir(d);
}

static void clear_entries(Source *s) {
    for (int i = 0; i < s->count; i++) free(s->entries[i].path);
    s->count = 0;
}

static void index_source(Source *s) {
    struct stat sb;
    clear_entries(s);
    free(s->last_error);
    s->last_error = NULL;
    if (stat(s->root, &sb) != 0 || !S_ISDIR(sb.st_mode)) {
        s->state = STATE_ERROR;
        s->last_error = strdup("root folder not found");
        return;
    }
    s->state = STATE_INDEXING;
    walk(s, s->root);
    s->state = STATE_READY;
}

static Source *find_source(Engine *e, const char *id) {
    for (int i = 0; i < e->source_count; i++)
        if (!strcmp(e->sources[i].id, id) || !strcmp(e->sources[i].root, id)) return &e->sources[i];
    return NULL;
}

static void drop_sessions(Engine *e) {
    for (int i = 0; i < e->session_count; i++) {
        free(e->sessions[i].hits);
        e->sessions[i].hits = NULL;
        e->sessions[i].count = 0;
    }
}

static void write_snapshot(Out *o, const Source *s) {
    w_str(o, s->id);
    w_str(o, s->root);
    w_i32(o, s->kind + 1);
    w_i32(o, s->state + 1);
    w_u8(o, 1);
    w_opt_str(o, s->last_error);
    uint64_t total = 0;
    for (int i = 0; i < s->count; i++) total += s->entries[i].size;
    w_u8(o, 1);
    w_u64(o, total);
    w_i32(o, s->count);
}

static RustBuffer snapshot_buffer(const Source *s) {
    Out o = {0};
    write_snapshot(&o, s);
    return out_buffer(&o);
}

static void read_weights(Engine *e, In *r) {
    for (int i = 0; i < e->folder_rule_count; i++) free(e->folder_rules[i].text);
    free(e->folder_rules);
    for (int i = 0; i < e->name_rule_count; i++) regfree(&e->name_rules[i].re);
    free(e->name_rules);
    e->folder_rule_count = 0;
    e->name_rule_count = 0;
    e->hidden_level = 0;

    int n = r_i32(r);
    e->folder_rules = calloc((size_t)(n > 0 ? n : 1), sizeof(Note));
    for (int i = 0; i < n && !r->bad; i++) {
        e->folder_rules[i].level = r_i32(r);
        e->folder_rules[i].text = slashes(r_str(r));
        e->folder_rule_count++;
    }
    n = r_i32(r);
    for (int i = 0; i < n && !r->bad; i++) {
        int level = r_i32(r);
        uint32_t attribute = (uint32_t)r_i32(r);
        if (attribute == 2) e->hidden_level = level; /* FileAttributes.Hidden: names starting with '.' */
    }
    n = r_i32(r);
    e->name_rules = calloc((size_t)(n > 0 ? n : 1), sizeof(NameRule));
    for (int i = 0; i < n && !r->bad; i++) {
        int level = r_i32(r);
        char *pattern = r_str(r);
        int folders = r_u8(r), files = r_u8(r);
        NameRule *rule = &e->name_rules[e->name_rule_count];
        if (regcomp(&rule->re, pattern, REG_EXTENDED | REG_ICASE | REG_NOSUB) == 0) {
            rule->level = level;
            rule->folders = folders;
            rule->files = files;
            e->name_rule_count++;
        }
        free(pattern);
    }
    n = r_i32(r);
    for (int i = 0; i < n && !r->bad; i++) { r_i32(r); free(r_str(r)); }
}

static Source *add_source(Engine *e, const char *root, int kind) {
    Source *s = find_source(e, root);
    if (!s) {
        e->sources = realloc(e->sources, (size_t)(e->source_count + 1) * sizeof(Source));
        s = &e->sources[e->source_count++];
        memset(s, 0, sizeof *s);
        s->id = strdup(root);
        s->root = strdup(root);
    }
    s->kind = kind;
    drop_sessions(e);
    index_source(s);
    return s;
}

/* ---- engine object ---- */

void *uniffi_zenmevel_engine_fn_constructor_zenmevelengine_new(RustBuffer user, RustBuffer log, RustBuffer data, RustCallStatus *st) {
    (void)st;
    free(raw_str(user));
    free(raw_str(log));
    Engine *e = calloc(1, sizeof(Engine));
    pthread_mutex_init(&e->lock, NULL);
    e->data_dir = raw_str(data);
    e->next_cursor = 1;
    return e;
}

void *uniffi_zenmevel_engine_fn_clone_zenmevelengine(void *ptr, RustCallStatus *st) { (void)st; return ptr; }

void uniffi_zenmevel_engine_fn_free_zenmevelengine(void *ptr, RustCallStatus *st) {
    (void)st;
    Engine *e = ptr;
    if (!e) return;
    drop_sessions(e);
    for (int i = 0; i < e->session_count; i++) free(e->sessions[i].id);
    for (int i = 0; i < e->source_count; i++) {
        clear_entries(&e->sources[i]);
        free(e->sources[i].entries);
        free(e->sources[i].id);
        free(e->sources[i].root);
        free(e->sources[i].last_error);
    }
    free(e->sources);
    free(e->sessions);
    free(e->data_dir);
    free(e);
}

#define LOCK(e) pthread_mutex_lock(&(e)->lock)
#define UNLOCK(e) pthread_mutex_unlock(&(e)->lock)

static RustBuffer add_with_weights(Engine *e, RustBuffer payload, int kind, RustCallStatus *st) {
    In r = in_of(payload);
    char *path = slashes(r_str(&r));
    LOCK(e);
    read_weights(e, &r);
    StrList excludes = r_str_list(&r); /* registered extensions: accepted, not used */
    free_str_list(&excludes);
    RustBuffer result = {0};
    if (r.bad) {
        set_error(st, ERR_TEXT, "malformed source options", 0);
    } else {
        result = snapshot_buffer(add_source(e, path, kind));
    }
    UNLOCK(e);
    free(path);
    free(payload.data);
    return result;
}

RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_add_folder_source_with_options(void *ptr, RustBuffer spec, RustCallStatus *st) {
    return add_with_weights(ptr, spec, KIND_FOLDER, st);
}

RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_update_folder_source_options(void *ptr, RustBuffer spec, RustCallStatus *st) {
    return add_with_weights(ptr, spec, KIND_FOLDER, st);
}

RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_add_ntfs_source_with_options(void *ptr, RustBuffer payload, RustCallStatus *st) {
    return add_with_weights(ptr, payload, KIND_NTFS, st);
}

static RustBuffer rebuild(Engine *e, RustBuffer id_buf, RustCallStatus *st) {
    char *id = slashes(raw_str(id_buf));
    RustBuffer result = {0};
    LOCK(e);
    Source *s = find_source(e, id);
    if (!s) {
        set_error(st, ERR_TEXT, "no such source", 0);
    } else {
        drop_sessions(e);
        index_source(s);
        result = snapshot_buffer(s);
    }
    UNLOCK(e);
    free(id);
    return result;
}

RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_rebuild_folder_source(void *ptr, RustBuffer id, RustCallStatus *st) { return rebuild(ptr, id, st); }
RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_rebuild_ntfs_source(void *ptr, RustBuffer id, RustCallStatus *st) { return rebuild(ptr, id, st); }

int8_t uniffi_zenmevel_engine_fn_method_zenmevelengine_remove_source(void *ptr, RustBuffer id_buf, RustCallStatus *st) {
    (void)st;
    Engine *e = ptr;
    char *id = slashes(raw_str(id_buf));
    int8_t removed = 0;
    LOCK(e);
    Source *s = find_source(e, id);
    if (s) {
        drop_sessions(e);
        clear_entries(s);
        free(s->entries);
        free(s->id);
        free(s->root);
        free(s->last_error);
        int at = (int)(s - e->sources);
        memmove(s, s + 1, (size_t)(e->source_count - at - 1) * sizeof(Source));
        e->source_count--;
        removed = 1;
    }
    UNLOCK(e);
    free(id);
    return removed;
}

int8_t uniffi_zenmevel_engine_fn_method_zenmevelengine_poll_source(void *ptr, RustBuffer id_buf, RustCallStatus *st) {
    (void)st;
    Engine *e = ptr;
    char *id = slashes(raw_str(id_buf));
    LOCK(e);
    Source *s = find_source(e, id);
    int8_t ready = s && s->state == STATE_READY;
    UNLOCK(e);
    free(id);
    return ready;
}

RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_get_source_infos(void *ptr, RustCallStatus *st) {
    (void)st;
    Engine *e = ptr;
    Out o = {0};
    LOCK(e);
    w_i32(&o, e->source_count);
    for (int i = 0; i < e->source_count; i++) write_snapshot(&o, &e->sources[i]);
    UNLOCK(e);
    return out_buffer(&o);
}

RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_get_indexer_diagnostics(void *ptr, RustBuffer which_buf, RustCallStatus *st) {
    (void)st;
    Engine *e = ptr;
    In r = in_of(which_buf);
    char *which = slashes(r_opt_str(&r));
    free(which_buf.data);
    Out o = {0};
    char line[4096];
    LOCK(e);
    int shown = 0;
    for (int i = 0; i < e->source_count; i++) {
        Source *s = &e->sources[i];
        if (which && strcasecmp(which, s->id) && strcasecmp(which, s->root)) continue;
        static const char *states[] = { "pending", "indexing", "ready", "error" };
        snprintf(line, sizeof line, "source %s\n  root: %s\n  kind: %s\n  state: %s\n  items: %d\n%s%s%s",
                 s->id, s->root, s->kind == KIND_NTFS ? "ntfs" : "folder", states[s->state], s->count,
                 s->last_error ? "  error: " : "", s->last_error ? s->last_error : "", s->last_error ? "\n" : "");
        out_put(&o, line, strlen(line));
        shown++;
    }
    snprintf(line, sizeof line, "sources: %d, sessions: %d\n", shown, e->session_count);
    out_put(&o, line, strlen(line));
    UNLOCK(e);
    free(which);
    return out_buffer(&o);
}

void uniffi_zenmevel_engine_fn_method_zenmevelengine_update_priority_rules(void *ptr, RustBuffer weights, RustBuffer excluded, RustCallStatus *st) {
    (void)st;
    Engine *e = ptr;
    In r = in_of(weights);
    In x = in_of(excluded);
    LOCK(e);
    read_weights(e, &r);
    free_str_list(&e->excluded);
    e->excluded = path_list(r_str_list(&x));
    drop_sessions(e);
    UNLOCK(e);
    free(weights.data);
    free(excluded.data);
}

int8_t uniffi_zenmevel_engine_fn_method_zenmevelengine_wait_for_sources(void *ptr, uint64_t timeout_ms, RustCallStatus *st) {
    (void)ptr; (void)timeout_ms; (void)st;
    return 1; /* indexing is synchronous */
}

int8_t uniffi_zenmevel_engine_fn_method_zenmevelengine_wait_for_source_ids(void *ptr, RustBuffer ids, uint64_t timeout_ms, RustCallStatus *st) {
    (void)ptr; (void)timeout_ms; (void)st;
    free(ids.data);
    return 1;
}

/* ---- sessions ---- */

static Session *find_session(Engine *e, const char *id) {
    for (int i = 0; i < e->session_count; i++)
        if (!strcmp(e->sessions[i].id, id)) return &e->sessions[i];
    return NULL;
}

void uniffi_zenmevel_engine_fn_method_zenmevelengine_open_session(void *ptr, RustBuffer id_buf, RustCallStatus *st) {
    (void)st;
    Engine *e = ptr;
    char *id = raw_str(id_buf);
    LOCK(e);
    if (find_session(e, id)) {
        free(id);
    } else {
        e->sessions = realloc(e->sessions, (size_t)(e->session_count + 1) * sizeof(Session));
        Session *s = &e->sessions[e->session_count++];
        memset(s, 0, sizeof *s);
        s->id = id;
    }
    UNLOCK(e);
}

void uniffi_zenmevel_engine_fn_method_zenmevelengine_release_session(void *ptr, RustBuffer id_buf, RustCallStatus *st) {
    Engine *e = ptr;
    char *id = raw_str(id_buf);
    LOCK(e);
    Session *s = find_session(e, id);
    if (!s) {
        set_error(st, ERR_UNIT, NULL, 0);
    } else {
        free(s->id);
        free(s->hits);
        int at = (int)(s - e->sessions);
        memmove(s, s + 1, (size_t)(e->session_count - at - 1) * sizeof(Session));
        e->session_count--;
    }
    UNLOCK(e);
    free(id);
}

void uniffi_zenmevel_engine_fn_method_zenmevelengine_cancel_request(void *ptr, RustBuffer id_buf, RustCallStatus *st) {
    (void)ptr; (void)st;
    pthread_mutex_lock(&cancel_lock);
    free(cancelled_request);
    cancelled_request = raw_str(id_buf);
    pthread_mutex_unlock(&cancel_lock);
}

static int is_cancelled(const char *request) {
    if (!request) return 0;
    pthread_mutex_lock(&cancel_lock);
    int hit = cancelled_request && !strcmp(cancelled_request, request);
    pthread_mutex_unlock(&cancel_lock);
    return hit;
}

/* ---- matching ---- */

static const char *ext_of(const Entry *en) {
    if (en->is_folder) return "";
    const char *dot = strrchr(en->name, '.');
    return dot && dot != en->name ? dot + 1 : "";
}

static int ext_in(const char *ext, const StrList *l) {
    for (int i = 0; i < l->count; i++) {
        const char *x = l->items[i][0] == '.' ? l->items[i] + 1 : l->items[i];
        if (!strcasecmp(ext, x)) return 1;
    }
    return 0;
}

static int under(const char *path, const char *folder) {
    size_t n = strlen(folder);
    while (n > 1 && folder[n - 1] == '/') n--;
    return !strncasecmp(path, folder, n) && (path[n] == '/' || path[n] == 0);
}

static int subsequence(const char *text, const char *query) {
    for (; *text && *query; text++)
        if (strncasecmp(text, query, 1) == 0) query++;
    return *query == 0;
}

/* Score of one keyword in text: 100 equal, 80 prefix, 50 contained, 20 subsequence (fuzzy), 0 none. */
static int keyword_score(const char *text, const char *word, int fuzzy) {
    if (!*word) return 100;
    if (!strcasecmp(text, word)) return 100;
    if (!strncasecmp(text, word, strlen(word))) return 80;
    if (strcasestr(text, word)) return 50;
    if (fuzzy && subsequence(text, word)) return 20;
    return 0;
}

typedef struct {
    char *request;
    StrList words, negated;
    int fuzzy;
    int has_max; uint64_t max;
    StrList prior;
    StrList *folder_groups; int folder_group_count;
    int files, folders;
    int has_min_size, has_max_size, has_after, has_before;
    uint64_t min_size, max_size, after, before;
    StrList exts, excl;
    int base_name_only, sort, desc, full_path;
    int has_facet; int facet_files, facet_folders; StrList facet_exts, facet_other; int has_bucket, bucket;
} Query;

static void read_facet(In *r, Query *q) {
    q->facet_files = r_u8(r);
    q->facet_folders = r_u8(r);
    q->facet_exts = r_str_list(r);
    q->facet_other = r_str_list(r);
    q->has_bucket = r_u8(r);
    if (q->has_bucket) q->bucket = r_i32(r) - 1;
}

static void read_query(In *r, Query *q) {
    memset(q, 0, sizeof *q);
    q->request = r_opt_str(r);
    int n = r_i32(r);
    q->words.items = calloc((size_t)(n > 0 ? n : 1), sizeof(char *));
    q->negated.items = calloc((size_t)(n > 0 ? n : 1), sizeof(char *));
    for (int i = 0; i < n && !r->bad; i++) {
        char *text = r_str(r);
        r_i32(r); /* token kind: keyword (phrase) and filter (word) tokens are both matched as words */
        int neg = r_u8(r);
        if (neg) q->negated.items[q->negated.count++] = text;
        else q->words.items[q->words.count++] = text;
    }
    q->fuzzy = r_i32(r) - 1 == 1;
    q->has_max = r_opt_u64(r, &q->max);
    q->prior = path_list(r_str_list(r));
    q->folder_group_count = r_i32(r);
    if (q->folder_group_count < 0 || r->bad) q->folder_group_count = 0;
    q->folder_groups = calloc((size_t)q->folder_group_count + 1, sizeof(StrList));
    for (int g = 0; g < q->folder_group_count && !r->bad; g++) {
        int m = r_i32(r);
        q->folder_groups[g].items = calloc((size_t)(m > 0 ? m : 1), sizeof(char *));
        for (int i = 0; i < m && !r->bad; i++) {
            q->folder_groups[g].items[q->folder_groups[g].count++] = r_str(r);
            r_i32(r); /* matcher type */
        }
    }
    q->files = r_u8(r);
    q->folders = r_u8(r);
    q->has_min_size = r_opt_u64(r, &q->min_size);
    q->has_max_size = r_opt_u64(r, &q->max_size);
    q->exts = r_str_list(r);
    q->excl = r_str_list(r);
    q->has_after = r_opt_u64(r, &q->after);
    q->has_before = r_opt_u64(r, &q->before);
    q->base_name_only = r_u8(r);
    q->sort = r_i32(r) - 1;
    q->desc = r_u8(r);
    q->full_path = r_u8(r);
    q->has_facet = r_u8(r);
    if (q->has_facet) read_facet(r, q);
}

static void free_query(Query *q) {
    free(q->request);
    free_str_list(&q->words);
    free_str_list(&q->negated);
    free_str_list(&q->prior);
    for (int g = 0; g < q->folder_group_count; g++) free_str_list(&q->folder_groups[g]);
    free(q->folder_groups);
    free_str_list(&q->exts);
    free_str_list(&q->excl);
    free_str_list(&q->facet_exts);
    free_str_list(&q->facet_other);
}

static int facet_accepts(const Query *q, const Entry *en, time_t now) {
    if (!q->has_facet) return 1;
    /* a file is taken by the extension lists when there are any (a type facet), else by the files flag */
    if (en->is_folder) {
        if (!q->facet_folders) return 0;
    } else if (q->facet_exts.count || q->facet_other.count) {
        const char *ext = ext_of(en);
        int ok = ext_in(ext, &q->facet_exts) || (q->facet_other.count && !ext_in(ext, &q->facet_other));
        if (!ok) return 0;
    } else if (!q->facet_files) {
        return 0;
    }
    if (q->has_bucket) {
        static const uint64_t limits[] = { 86400, 7 * 86400, 30 * 86400, 365 * 86400 };
        uint64_t age = (uint64_t)now > en->mtime_ms / 1000 ? (uint64_t)now - en->mtime_ms / 1000 : 0;
        if (q->bucket < 4) {
            if (age > limits[q->bucket]) return 0;
        } else if (age <= limits[3]) {
            return 0;
        }
    }
    return 1;
}

static int priority_delta(const Engine *e, const Entry *en) {
    int level = PRIO_NORMAL;
    for (int i = 0; i < e->folder_rule_count; i++)
        if (under(en->path, e->folder_rules[i].text)) level = e->folder_rules[i].level;
    for (int i = 0; i < e->name_rule_count; i++) {
        const NameRule *rule = &e->name_rules[i];
        if ((en->is_folder ? rule->folders : rule->files) && regexec(&rule->re, en->name, 0, NULL, 0) == 0) level = rule->level;
    }
    if (e->hidden_level && en->name[0] == '.') level = e->hidden_level;
    return level;
}

/* 0 = no match; else the match score. */
static int match_entry(const Engine *e, const Query *q, const Entry *en, time_t now) {
    if (en->is_folder ? !q->folders : !q->files) return 0;
    for (int i = 0; i < e->excluded.count; i++) if (under(en->path, e->excluded.items[i])) return 0;
    if (q->prior.count) {
        int inside = 0;
        for (int i = 0; i < q->prior.count && !inside; i++) inside = under(en->path, q->prior.items[i]);
        if (!inside) return 0;
    }
    if (q->folder_group_count) {
        size_t parent_len = (size_t)(en->name - en->path);
        char *parent = strndup(en->path, parent_len);
        int ok = 0;
        for (int g = 0; g < q->folder_group_count && !ok; g++) {
            ok = 1;
            for (int i = 0; i < q->folder_groups[g].count && ok; i++) ok = strcasestr(parent, q->folder_groups[g].items[i]) != NULL;
        }
        free(parent);
        if (!ok) return 0;
    }
    if (!en->is_folder) {
        if (q->has_min_size && en->size < q->min_size) return 0;
        if (q->has_max_size && en->size > q->max_size) return 0;
        if (q->exts.count && !ext_in(ext_of(en), &q->exts)) return 0;
        if (ext_in(ext_of(en), &q->excl)) return 0;
    } else if (q->exts.count) {
        return 0;
    }
    if (q->has_after && en->mtime_ms / 1000 < q->after) return 0;
    if (q->has_before && en->mtime_ms / 1000 > q->before) return 0;
    if (!facet_accepts(q, en, now)) return 0;
    const char *text = q->full_path ? en->path : en->name;
    int total = 0;
    for (int i = 0; i < q->negated.count; i++) if (strcasestr(text, q->negated.items[i])) return 0;
    for (int i = 0; i < q->words.count; i++) {
        int s = keyword_score(text, q->words.items[i], q->fuzzy);
        if (!s) return 0;
        total += s;
    }
    return q->words.count ? total / q->words.count : 1;
}

static __thread int sort_key, sort_desc; /* read by compare_hits during qsort */

static int compare_hits(const void *a, const void *b) {
    const Hit *x = a, *y = b;
    const Entry *ex = &x->src->entries[x->idx], *ey = &y->src->entries[y->idx];
    int c = 0;
    switch (sort_key) {
        case 1: c = (x->combined < y->combined) - (x->combined > y->combined); break; /* best first */
        case 2: c = (y->match > x->match) - (y->match < x->match); break;
        case 3: c = strcasecmp(ex->name, ey->name); break;
        case 4: c = (ex->mtime_ms > ey->mtime_ms) - (ex->mtime_ms < ey->mtime_ms); break;
        case 5: c = (ex->size > ey->size) - (ex->size < ey->size); break;
        case 6: c = strcasecmp(ex->path, ey->path); break;
        default: return 0;
    }
    if (sort_desc) c = -c;
    return c ? c : strcasecmp(ex->path, ey->path);
}

static void write_file_record(Out *o, const Session *s) {
    w_str(o, s->id);
    w_u64(o, s->cursor);
    w_u64(o, (uint64_t)s->count);
    w_u8(o, 0);
    w_i32(o, 0);
    w_u8(o, 0);
    w_u8(o, 0);
    w_u8(o, 0);
}

RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_search(void *ptr, RustBuffer session_buf, RustBuffer query_buf, RustCallStatus *st) {
    Engine *e = ptr;
    char *sid = raw_str(session_buf);
    In r = in_of(query_buf);
    Query q;
    read_query(&r, &q);
    free(query_buf.data);
    RustBuffer result = {0};
    LOCK(e);
    Session *s = find_session(e, sid);
    if (r.bad) {
        set_error(st, ERR_EMPTY, NULL, 0);
    } else if (!s) {
        set_error(st, ERR_UNIT, NULL, 0);
    } else {
        time_t now = time(NULL);
        int cap = 0, count = 0, cancelled = 0;
        Hit *hits = NULL;
        for (int i = 0; i < e->source_count && !cancelled; i++) {
            Source *src = &e->sources[i];
            for (int j = 0; j < src->count; j++) {
                if ((j & 4095) == 0 && is_cancelled(q.request)) { cancelled = 1; break; }
                int m = match_entry(e, &q, &src->entries[j], now);
                if (!m) continue;
                int level = priority_delta(e, &src->entries[j]);
                if (level == PRIO_IGNORED) continue;
                if (count == cap) { cap = cap ? cap * 2 : 64; hits = realloc(hits, (size_t)cap * sizeof(Hit)); }
                hits[count].src = src;
                hits[count].idx = j;
                hits[count].match = m;
                hits[count].combined = (uint64_t)m * 10 + (uint64_t)(level - PRIO_LOW) * 5;
                count++;
            }
        }
        if (cancelled) {
            free(hits);
            set_error(st, ERR_EMPTY, NULL, 0);
        } else {
            sort_key = q.sort;
            sort_desc = q.sort == 1 || q.sort == 2 ? 0 : q.desc;
            if (q.sort > 0) qsort(hits, (size_t)count, sizeof(Hit), compare_hits);
            if (q.has_max && (uint64_t)count > q.max) count = (int)q.max;
            free(s->hits);
            s->hits = hits;
            s->count = count;
            s->cursor = e->next_cursor++;
            Out o = {0};
            write_file_record(&o, s);
            result = out_buffer(&o);
        }
    }
    UNLOCK(e);
    free_query(&q);
    free(sid);
    return result;
}

/* Looks up the session and checks the cursor; sets the error and returns NULL when it fails. */
static Session *session_for(Engine *e, const char *sid, uint64_t cursor, RustCallStatus *st) {
    Session *s = find_session(e, sid);
    if (!s) { set_error(st, ERR_UNIT, NULL, 0); return NULL; }
    if (cursor != s->cursor) { set_error(st, ERR_NUMBER, NULL, s->cursor); return NULL; }
    return s;
}

RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_get_search_results(void *ptr, RustBuffer session_buf, RustBuffer page_buf, RustCallStatus *st) {
    Engine *e = ptr;
    char *sid = raw_str(session_buf);
    In r = in_of(page_buf);
    uint64_t cursor = r_u64(&r), offset = r_u64(&r), limit = r_u64(&r);
    free(page_buf.data);
    RustBuffer result = {0};
    LOCK(e);
    Session *s = session_for(e, sid, cursor, st);
    if (s) {
        Out o = {0};
        w_str(&o, s->id);
        w_u64(&o, s->cursor);
        w_u64(&o, (uint64_t)s->count);
        w_u8(&o, 0);
        w_u8(&o, 0);
        uint64_t start = offset < (uint64_t)s->count ? offset : (uint64_t)s->count;
        uint64_t end = limit < (uint64_t)s->count - start ? start + limit : (uint64_t)s->count;
        w_i32(&o, (int32_t)(end - start));
        for (uint64_t i = start; i < end; i++) {
            const Hit *h = &s->hits[i];
            const Entry *en = &h->src->entries[h->idx];
            w_str(&o, en->path);
            w_str(&o, en->name);
            w_u8(&o, (uint8_t)en->is_folder);
            w_u8(&o, 0);
            if (en->is_folder) { w_u8(&o, 0); } else { w_u8(&o, 1); w_u64(&o, en->size); }
            w_u64(&o, en->mtime_ms);
            w_u8(&o, (uint8_t)priority_delta(e, en));
            w_i32(&o, 0);
            w_i32(&o, h->match);
            w_u64(&o, h->combined);
            w_i32(&o, h->src->kind + 1);
            w_i32(&o, 0);
        }
        result = out_buffer(&o);
    }
    UNLOCK(e);
    free(sid);
    return result;
}

typedef struct { char *key; uint64_t count; } Count;
typedef struct { Count *items; int n, cap; } Counts;

static void count_add(Counts *c, const char *key, uint64_t by) {
    for (int i = 0; i < c->n; i++) if (!strcasecmp(c->items[i].key, key)) { c->items[i].count += by; return; }
    if (c->n == c->cap) { c->cap = c->cap ? c->cap * 2 : 16; c->items = realloc(c->items, (size_t)c->cap * sizeof(Count)); }
    c->items[c->n].key = strdup(key);
    for (char *p = c->items[c->n].key; *p; p++) if (*p >= 'A' && *p <= 'Z') *p = (char)(*p - 'A' + 'a');
    c->items[c->n++].count = by;
}

static void write_counts(Out *o, Counts *c) {
    w_i32(o, c->n);
    for (int i = 0; i < c->n; i++) { w_str(o, c->items[i].key); w_u64(o, c->items[i].count); free(c->items[i].key); }
    free(c->items);
}

RustBuffer uniffi_zenmevel_engine_fn_method_zenmevelengine_get_facet_summary(void *ptr, RustBuffer session_buf, RustBuffer request_buf, RustCallStatus *st) {
    Engine *e = ptr;
    char *sid = raw_str(session_buf);
    In r = in_of(request_buf);
    uint64_t cursor = r_u64(&r);
    free(r_opt_str(&r));
    int group_count = r_i32(&r);
    if (group_count < 0 || r.bad) group_count = 0;
    char **group_names = calloc((size_t)group_count + 1, sizeof(char *));
    StrList *groups = calloc((size_t)group_count + 1, sizeof(StrList));
    for (int g = 0; g < group_count; g++) { group_names[g] = r_str(&r); groups[g] = r_str_list(&r); }
    Query facet;
    memset(&facet, 0, sizeof facet);
    facet.has_facet = r_u8(&r);
    if (facet.has_facet) read_facet(&r, &facet);
    free(request_buf.data);
    RustBuffer result = {0};
    LOCK(e);
    Session *s = session_for(e, sid, cursor, st);
    if (s) {
        time_t now = time(NULL);
        Counts exts = {0}, folders = {0}, unused = {0};
        uint64_t total = 0, files = 0;
        for (int i = 0; i < s->count; i++) {
            const Entry *en = &s->hits[i].src->entries[s->hits[i].idx];
            if (!facet_accepts(&facet, en, now)) continue;
            size_t parent_len = (size_t)(en->name - en->path);
            char *parent = strndup(en->path, parent_len > 1 ? parent_len - 1 : parent_len);
            count_add(&folders, parent, 1);
            free(parent);
            if (en->is_folder) continue;
            files++;
            total += en->size;
            if (group_count) {
                for (int g = 0; g < group_count; g++) if (ext_in(ext_of(en), &groups[g])) count_add(&exts, group_names[g], 1);
            } else {
                count_add(&exts, ext_of(en), 1);
            }
        }
        Out o = {0};
        w_u8(&o, 1);
        w_u64(&o, total);
        w_u64(&o, total);
        w_u64(&o, files);
        write_counts(&o, &exts);
        write_counts(&o, &folders);
        write_counts(&o, &unused);
        result = out_buffer(&o);
    }
    UNLOCK(e);
    for (int g = 0; g < group_count; g++) { free(group_names[g]); free_str_list(&groups[g]); }
    free(group_names);
    free(groups);
    free_str_list(&facet.facet_exts);
    free_str_list(&facet.facet_other);
    free(sid);
    return result;
}

/* Writes the source roots, one a line, to <dataDir>/sources.txt, creating the folders of dataDir that are missing. */
void uniffi_zenmevel_engine_fn_method_zenmevelengine_save_sources(void *ptr, RustCallStatus *st) {
    Engine *e = ptr;
    LOCK(e);
    if (e->data_dir && *e->data_dir) {
        for (char *p = e->data_dir + 1; *p; p++)
            if (*p == '/') { *p = 0; mkdir(e->data_dir, 0755); *p = '/'; }
        mkdir(e->data_dir, 0755);
        size_t n = strlen(e->data_dir) + 16;
        char *path = malloc(n);
        snprintf(path, n, "%s/sources.txt", e->data_dir);
        FILE *f = fopen(path, "w");
        if (!f) {
            set_error(st, ERR_TEXT, "cannot write sources", 0);
        } else {
            for (int i = 0; i < e->source_count; i++) fprintf(f, "%d %s\n", e->sources[i].kind, e->sources[i].root);
            fclose(f);
        }
        free(path);
    }
    UNLOCK(e);
}

void uniffi_zenmevel_engine_fn_method_zenmevelengine_shutdown(void *ptr, RustCallStatus *st) {
    (void)st;
    Engine *e = ptr;
    LOCK(e);
    drop_sessions(e);
    UNLOCK(e);
}
