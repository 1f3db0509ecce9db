/* Stand-in for the native IM SDK (ImSDK.dll / libImSDK.so): the C functions the client's NativeTIm
 * imports, doing the IM's work in this process. One user is logged in at a time; every message sent
 * is stored in its conversation, answered to the send callback as the stored message, and delivered
 * to the receive callback when the logged-in user is in that group (a group counts as joined until
 * the user quits it; TIMGroupJoin rejoins) or is the C2C peer. Message and conversation lists,
 * profiles and friends come from that store. Callbacks run after the call returns, on one worker
 * thread, in call order. All strings are UTF-8 JSON. JSON arguments may arrive without a closing
 * NUL (the client passes bare byte arrays), so they are read up to the end of their first value. */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

typedef void (*TIMCommCallback)(int32_t code, const char *desc, const char *json_params, const void *user_data);
typedef void (*TIMJsonCallback)(const char *json, const void *user_data);
typedef void (*TIMConvEventCallback)(int conv_event, const char *json_conv_array, const void *user_data);
typedef void (*TIMNetworkStatusCallback)(int status, int32_t code, const char *desc, const void *user_data);
typedef void (*AnyCallback)(void);

enum { TIM_SUCC = 0, TIM_ERR_SDKUNINIT = -1, TIM_ERR_NOTLOGIN = -2, TIM_ERR_JSON = -3, TIM_ERR_PARAM = -4, TIM_ERR_CONV = -5 };
enum { CONV_C2C = 1, CONV_GROUP = 2, CONV_SYSTEM = 3 };
enum { CONV_EVENT_ADD = 0, CONV_EVENT_DEL = 1, CONV_EVENT_UPDATE = 2 };
enum { ELEM_IMAGE = 1 };
#define ERR_REFUSED 10007 /* callback code: not a group member, no such friend or request */

/* ---- text buffer ---- */
typedef struct { char *p; size_t n, cap; } buf;

static void put(buf *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) {
        b->cap = (b->n + n + 1) * 2;
        b->p = realloc(b->p, b->cap);
    }
    memcpy(b->p + b->n, s, n);
    b->n += n;
    b->p[b->n] = 0;
}

static void puts_(buf *b, const char *s) { put(b, s, strlen(s)); }

static void putf(buf *b, const char *fmt, ...)
{
    char tmp[64];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(tmp, sizeof tmp, fmt, ap);
    va_end(ap);
    puts_(b, tmp);
}

/* s as a JSON string */
static void putq(buf *b, const char *s)
{
    put(b, "\"", 1);
    for (; *s; s++) {
        unsigned char c = (unsigned char)*s;
        if (c == '"' || c == '\\') { put(b, "\\", 1); put(b, s, 1); }
        else if (c < 0x20) putf(b, "\\u%04x", c);
        else put(b, s, 1);
    }
    put(b, "\"", 1);
}

static char *done(buf *b) { if (!b->p) puts_(b, ""); return b->p; }

/* ---- JSON reading ---- */
static const char *ws(const char *p) { while (*p == ' ' || *p == '\t' || *p == '\n' || *p == '\r') p++; return p; }

/* end of the JSON value at p, or NULL when it is malformed; reads nothing past the value */
static const char *skip(const char *p)
{
    p = ws(p);
    if (*p == '"') {
        for (p++; *p && *p != '"'; p++)
            if (*p == '\\' && p[1]) p++;
        return *p ? p + 1 : NULL;
    }
    if (*p == '{' || *p == '[') {
        char close = *p == '{' ? '}' : ']';
        p = ws(p + 1);
        if (*p == close) return p + 1;
        for (;;) {
            if (close == '}') {
                if (*p != '"' || !(p = skip(p))) return NULL;
                p = ws(p);
                if (*p++ != ':') return NULL;
            }
            if (!(p = skip(p))) return NULL;
            p = ws(p);
            if (*p == ',') { p = ws(p + 1); continue; }
            return *p == close ? p + 1 : NULL;
        }
    }
    const char *s = p;
    while (*p && strchr("+-.0123456789eEtrufalsn", *p)) p++;
    return p > s ? p : NULL;
}

/* walks the members of an object (k..ke is the quoted key) or the items of an array (v..ve) */
typedef struct { const char *p, *k, *ke, *v, *ve; int obj; } iter;

static int iter_begin(iter *t, const char *s, char open)
{
    s = ws(s);
    t->obj = open == '{';
    t->p = s + 1;
    return *s == open;
}

static int iter_next(iter *t)
{
    const char *p = ws(t->p);
    if (*p == ',') p = ws(p + 1);
    if (t->obj ? *p != '"' : (*p == ']' || !*p)) return 0;
    if (t->obj) {
        t->k = p;
        if (!(t->ke = skip(p))) return 0;
        p = ws(t->ke);
        if (*p++ != ':') return 0;
    }
    t->v = ws(p);
    if (!(t->ve = skip(t->v))) return 0;
    t->p = t->ve;
    return 1;
}

static int key_is(iter *t, const char *key)
{
    size_t n = strlen(key);
    return (size_t)(t->ke - t->k) == n + 2 && !strncasecmp(t->k + 1, key, n);
}

static char *dup_n(const char *s, size_t n) { char *r = malloc(n + 1); memcpy(r, s, n); r[n] = 0; return r; }

/* the raw value of member key of the object at obj, or NULL */
static char *member(const char *obj, const char *key)
{
    iter t;
    if (!iter_begin(&t, obj, '{')) return NULL;
    while (iter_next(&t))
        if (key_is(&t, key)) return dup_n(t.v, t.ve - t.v);
    return NULL;
}

/* the first member of the object whose value starts with c ('"' a string, '[' an array): the
 * client names these parameters freely ("a", "b", ...), so they are found by kind, not by key */
static char *first_of_kind(const char *obj, char c)
{
    iter t;
    if (!iter_begin(&t, obj, '{')) return NULL;
    while (iter_next(&t))
        if (*t.v == c) return dup_n(t.v, t.ve - t.v);
    return NULL;
}

/* a quoted JSON string value without its quotes (escapes kept as they are) */
static char *unquote(const char *q) { return q && *q == '"' ? dup_n(q + 1, strlen(q) - 2) : NULL; }

/* ---- callback queue and worker ---- */
enum { JOB_COMM, JOB_JSON, JOB_CONV, JOB_NET };
typedef struct job {
    int kind, arg;
    int32_t code;
    AnyCallback cb;
    const char *desc;
    char *json;
    const void *ud;
    struct job *next;
} job;

static pthread_mutex_t qmu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t qcv = PTHREAD_COND_INITIALIZER;
static job *qhead, *qtail;
static int running, stopping;
static pthread_t worker;

static void *work(void *unused)
{
    (void)unused;
    for (;;) {
        pthread_mutex_lock(&qmu);
        while (!qhead && !stopping) pthread_cond_wait(&qcv, &qmu);
        job *j = qhead;
        if (j && !(qhead = j->next)) qtail = NULL;
        pthread_mutex_unlock(&qmu);
        if (!j) return NULL;
        switch (j->kind) {
        case JOB_COMM: ((TIMCommCallback)j->cb)(j->code, j->desc, j->json, j->ud); break;
        case JOB_JSON: ((TIMJsonCallback)j->cb)(j->json, j->ud); break;
        case JOB_CONV: ((TIMConvEventCallback)j->cb)(j->arg, j->json, j->ud); break;
        case JOB_NET: ((TIMNetworkStatusCallback)j->cb)(j->arg, j->code, j->desc, j->ud); break;
        }
        free(j->json);
        free(j);
    }
}

/* queues a callback; takes json (malloc'd or NULL); a NULL callback is dropped */
static void post(int kind, AnyCallback cb, int arg, int32_t code, const char *desc, char *json, const void *ud)
{
    if (!cb) { free(json); return; }
    job *j = calloc(1, sizeof *j);
    *j = (job){ kind, arg, code, cb, desc, json ? json : strdup(""), ud, NULL };
    pthread_mutex_lock(&qmu);
    if (qtail) qtail->next = j; else qhead = j;
    qtail = j;
    if (!running) { running = 1; stopping = 0; pthread_create(&worker, NULL, work, NULL); }
    pthread_cond_signal(&qcv);
    pthread_mutex_unlock(&qmu);
}

static void comm(void *cb, int32_t code, char *json, const void *ud)
{
    post(JOB_COMM, (AnyCallback)cb, 0, code, code ? "refused" : "OK", json, ud);
}

/* ---- state ---- */
typedef struct msg { char *json; struct msg *next; } msg;
typedef struct conv { char *id; int type; uint64_t seq; int unread; msg *msgs; struct conv *next; } conv;
/* (a, b) pairs: a user and a group left, a user and a friend, a user and a nick name (JSON) */
typedef struct pair { char *a, *b; struct pair *next; } pair;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int inited;
static char *self, *config;
static conv *convs;
static pair *left_groups, *friends, *nicks;

/* the listeners set by the TIMSet...Callback functions */
enum { L_RECV, L_CONV, L_NET, L_READED, L_REVOKE, L_PROGRESS, L_TIPS, L_KICKED, L_SIG, L_ADD_FRIEND, L_DEL_FRIEND,
    L_FRIEND_PROFILE, L_FRIEND_REQ, L_MSG_UPDATE, L_COUNT };
static struct { AnyCallback cb; const void *ud; } listeners[L_COUNT];
#define recv_cb listeners[L_RECV]
#define conv_cb listeners[L_CONV]
#define net_cb listeners[L_NET]

static pair *pair_find(pair *l, const char *a, const char *b)
{
    for (; l; l = l->next)
        if (!strcmp(l->a, a) && (!b || !strcmp(l->b, b))) return l;
    return NULL;
}

static void pair_del(pair **l, const char *a, const char *b)
{
    for (pair **pp = l; *pp; pp = &(*pp)->next)
        if (!strcmp((*pp)->a, a) && !strcmp((*pp)->b, b)) {
            pair *x = *pp;
            *pp = x->next;
            free(x->a); free(x->b); free(x);
            return;
        }
}

static void pair_add(pair **l, const char *a, const char *b)
{
    pair_del(l, a, b);
    pair *x = malloc(sizeof *x);
    *x = (pair){ strdup(a), strdup(b), *l };
    *l = x;
}

static conv *conv_find(const char *id, int type)
{
    for (conv *c = convs; c; c = c->next)
        if (c->type == type && !strcmp(c->id, id)) return c;
    return NULL;
}

static conv *conv_get(const char *id, int type, int *added)
{
    conv *c = conv_find(id, type);
    if ((*added = !c)) {
        c = calloc(1, sizeof *c);
        c->id = strdup(id);
        c->type = type;
        c->next = convs;
        convs = c;
    }
    return c;
}

static void put_conv(buf *b, conv *c)
{
    puts_(b, "{\"conv_id\":");
    putq(b, c->id);
    putf(b, ",\"conv_type\":%d,\"conv_unread_num\":%d", c->type, c->unread);
    if (c->msgs) { puts_(b, ",\"conv_last_msg\":"); puts_(b, c->msgs->json); }
    puts_(b, "}");
}

static void conv_event(int ev, conv *c)
{
    buf b = {0};
    puts_(&b, "[");
    put_conv(&b, c);
    puts_(&b, "]");
    post(JOB_CONV, conv_cb.cb, ev, 0, NULL, done(&b), conv_cb.ud);
}

static void put_nick(buf *b, const char *user)
{
    pair *n = pair_find(nicks, user, NULL);
    if (n) puts_(b, n->b); else putq(b, user);
}

static int check(int need_login)
{
    if (!inited) return TIM_ERR_SDKUNINIT;
    if (need_login && !self) return TIM_ERR_NOTLOGIN;
    return TIM_SUCC;
}

static int conv_ok(const char *id, int type) { return id && *id && type >= CONV_C2C && type <= CONV_SYSTEM; }

/* ---- init, config, login ---- */
int TIMInit(uint64_t sdk_app_id, const char *json_sdk_config)
{
    (void)json_sdk_config;
    if (!sdk_app_id) return TIM_ERR_PARAM;
    pthread_mutex_lock(&mu);
    inited = 1;
    pthread_mutex_unlock(&mu);
    return TIM_SUCC;
}

int TIMUninit(void)
{
    pthread_mutex_lock(&mu);
    int was = inited;
    inited = 0;
    free(self);
    self = NULL;
    memset(listeners, 0, sizeof listeners);
    pthread_mutex_unlock(&mu);
    /* the worker answers what is queued, then stops */
    pthread_mutex_lock(&qmu);
    int join = running;
    stopping = 1;
    pthread_cond_signal(&qcv);
    pthread_mutex_unlock(&qmu);
    if (join && pthread_equal(worker, pthread_self())) pthread_detach(worker);
    else if (join) pthread_join(worker, NULL);
    pthread_mutex_lock(&qmu);
    running = 0;
    pthread_mutex_unlock(&qmu);
    return was ? TIM_SUCC : TIM_ERR_SDKUNINIT;
}

const char *TIMGetSDKVersion(void) { return "1.0.0-stand-in"; }

int TIMSetConfig(const char *json_config, TIMCommCallback cb, const void *user_data)
{
    if (!json_config || !skip(json_config)) return TIM_ERR_JSON;
    pthread_mutex_lock(&mu);
    free(config);
    config = dup_n(json_config, skip(json_config) - json_config);
    comm(cb, 0, strdup(config), user_data);
    pthread_mutex_unlock(&mu);
    return TIM_SUCC;
}

int TIMLogin(const char *user_id, const char *user_sig, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(0);
    if (!r && (!user_id || !*user_id || !user_sig || !*user_sig)) r = TIM_ERR_PARAM;
    if (!r) {
        free(self);
        self = strdup(user_id);
        comm(cb, 0, NULL, user_data);
        post(JOB_NET, net_cb.cb, 0 /* connected */, 0, "OK", NULL, net_cb.ud);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

int TIMLogout(TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    if (!r) {
        free(self);
        self = NULL;
        comm(cb, 0, NULL, user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* ---- conversations ---- */
int TIMConvCreate(const char *conv_id, int conv_type, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1), added;
    if (!r && !conv_ok(conv_id, conv_type)) r = TIM_ERR_CONV;
    if (!r) {
        conv *c = conv_get(conv_id, conv_type, &added);
        if (added) conv_event(CONV_EVENT_ADD, c);
        buf b = {0};
        put_conv(&b, c);
        comm(cb, 0, done(&b), user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

int TIMConvDelete(const char *conv_id, int conv_type, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    conv *c = NULL;
    if (!r && !(c = conv_ok(conv_id, conv_type) ? conv_find(conv_id, conv_type) : NULL)) r = TIM_ERR_CONV;
    if (!r) {
        conv_event(CONV_EVENT_DEL, c);
        for (conv **pp = &convs; *pp; pp = &(*pp)->next)
            if (*pp == c) { *pp = c->next; break; }
        for (msg *m = c->msgs, *n; m; m = n) { n = m->next; free(m->json); free(m); }
        free(c->id);
        free(c);
        comm(cb, 0, NULL, user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

int TIMConvGetConvList(TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    if (!r) {
        buf b = {0};
        puts_(&b, "[");
        for (conv *c = convs; c; c = c->next) {
            if (c != convs) puts_(&b, ",");
            put_conv(&b, c);
        }
        puts_(&b, "]");
        comm(cb, 0, done(&b), user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* ---- messages ---- */
int TIMMsgReportReaded(const char *conv_id, int conv_type, const char *json_msg_param, TIMCommCallback cb, const void *user_data)
{
    (void)json_msg_param;
    pthread_mutex_lock(&mu);
    int r = check(1);
    conv *c = NULL;
    if (!r && !(c = conv_ok(conv_id, conv_type) ? conv_find(conv_id, conv_type) : NULL)) r = TIM_ERR_CONV;
    if (!r) {
        c->unread = 0;
        conv_event(CONV_EVENT_UPDATE, c);
        comm(cb, 0, NULL, user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* the conversation's messages, newest first */
int TIMMsgGetMsgList(const char *conv_id, int conv_type, const char *json_get_msg_param, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    if (!r && !conv_ok(conv_id, conv_type)) r = TIM_ERR_CONV;
    if (!r && (!json_get_msg_param || !skip(json_get_msg_param))) r = TIM_ERR_JSON;
    if (!r) {
        conv *c = conv_find(conv_id, conv_type);
        buf b = {0};
        puts_(&b, "[");
        for (msg *m = c ? c->msgs : NULL; m; m = m->next) {
            if (m != c->msgs) puts_(&b, ",");
            puts_(&b, m->json);
        }
        puts_(&b, "]");
        comm(cb, 0, done(&b), user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

static const char *url_keys[] = { "image_elem_thumb_url", "image_elem_large_url", "image_elem_orig_url" };

static int is_url_key(iter *t)
{
    for (int i = 0; i < 3; i++)
        if (key_is(t, url_keys[i])) return 1;
    return 0;
}

/* an element as sent, without its null members; an image stays where it is, so its URLs are its path */
static void put_elem(buf *b, const char *e, const char *ee)
{
    char *type = member(e, "elem_type");
    char *path = type && atoi(type) == ELEM_IMAGE ? member(e, "image_elem_orig_path") : NULL;
    iter t;
    int first = 1;
    puts_(b, "{");
    if (iter_begin(&t, e, '{'))
        while (iter_next(&t) && t.ve <= ee) {
            if (!strncmp(t.v, "null", 4) || (path && is_url_key(&t))) continue;
            if (!first) puts_(b, ",");
            first = 0;
            put(b, t.k, t.ke - t.k);
            puts_(b, ":");
            put(b, t.v, t.ve - t.v);
        }
    if (path && *path == '"')
        for (int i = 0; i < 3; i++) {
            if (!first) puts_(b, ",");
            first = 0;
            putf(b, "\"%s\":", url_keys[i]);
            puts_(b, path);
        }
    puts_(b, "}");
    free(type);
    free(path);
}

int TIMMsgSendNewMsg(const char *conv_id, int conv_type, const char *json_msg_param, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1), added;
    char *elems = NULL;
    if (!r && !conv_ok(conv_id, conv_type)) r = TIM_ERR_CONV;
    if (!r && (!json_msg_param || !skip(json_msg_param) || !(elems = member(json_msg_param, "message_elem_array")) || *elems != '['))
        r = TIM_ERR_JSON;
    if (!r && conv_type == CONV_GROUP && pair_find(left_groups, self, conv_id)) {
        comm(cb, ERR_REFUSED, NULL, user_data);
    } else if (!r) {
        conv *c = conv_get(conv_id, conv_type, &added);
        time_t now = time(NULL);
        buf b = {0};
        puts_(&b, "{\"message_conv_id\":");
        putq(&b, conv_id);
        putf(&b, ",\"message_conv_type\":%d,\"message_sender\":", conv_type);
        putq(&b, self);
        puts_(&b, ",\"message_sender_profile\":{\"user_profile_identifier\":");
        putq(&b, self);
        puts_(&b, ",\"user_profile_nick_name\":");
        put_nick(&b, self);
        putf(&b, "},\"message_seq\":%llu", (unsigned long long)++c->seq);
        putf(&b, ",\"message_server_time\":%lld,\"message_status\":2", (long long)now);
        puts_(&b, ",\"message_elem_array\":[");
        iter t;
        iter_begin(&t, elems, '[');
        for (int i = 0; iter_next(&t); i++) {
            if (i) puts_(&b, ",");
            put_elem(&b, t.v, t.ve);
        }
        puts_(&b, "]}");
        msg *m = malloc(sizeof *m);
        *m = (msg){ done(&b), c->msgs };
        c->msgs = m;

        comm(cb, 0, strdup(m->json), user_data);
        if ((conv_type == CONV_GROUP) || (conv_type == CONV_C2C && !strcmp(conv_id, self))) {
            buf a = {0};
            puts_(&a, "[");
            puts_(&a, m->json);
            puts_(&a, "]");
            post(JOB_JSON, recv_cb.cb, 0, 0, NULL, done(&a), recv_cb.ud);
        }
        conv_event(added ? CONV_EVENT_ADD : CONV_EVENT_UPDATE, c);
    }
    free(elems);
    pthread_mutex_unlock(&mu);
    return r;
}

/* files stay at their local paths (see the image URLs), so there is nothing to download */
int TIMMsgDownloadElemToPath(const char *json_download_elem_param, const char *path, TIMCommCallback cb, const void *user_data)
{
    (void)json_download_elem_param; (void)path; (void)cb; (void)user_data;
    return inited ? TIM_ERR_PARAM : TIM_ERR_SDKUNINIT;
}

/* ---- groups ---- */
int TIMGroupJoin(const char *group_id, const char *hello_msg, TIMCommCallback cb, const void *user_data)
{
    (void)hello_msg;
    pthread_mutex_lock(&mu);
    int r = check(1);
    if (!r && (!group_id || !*group_id)) r = TIM_ERR_PARAM;
    if (!r) {
        pair_del(&left_groups, self, group_id);
        comm(cb, 0, NULL, user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

int TIMGroupQuit(const char *group_id, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    if (!r && (!group_id || !*group_id)) r = TIM_ERR_PARAM;
    if (!r && pair_find(left_groups, self, group_id)) {
        comm(cb, ERR_REFUSED, NULL, user_data);
    } else if (!r) {
        pair_add(&left_groups, self, group_id);
        comm(cb, 0, NULL, user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* ---- profiles ---- */
int TIMProfileGetUserProfileList(const char *json_param, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    char *ids = NULL;
    if (!r && (!json_param || !skip(json_param) || !(ids = first_of_kind(json_param, '[')))) r = TIM_ERR_JSON;
    if (!r) {
        buf b = {0};
        iter t;
        puts_(&b, "[");
        iter_begin(&t, ids, '[');
        for (int i = 0; iter_next(&t); i++) {
            char *q = dup_n(t.v, t.ve - t.v), *id = unquote(q);
            free(q);
            if (!id) continue;
            if (i) puts_(&b, ",");
            puts_(&b, "{\"user_profile_identifier\":\"");
            puts_(&b, id);
            puts_(&b, "\",\"user_profile_nick_name\":");
            put_nick(&b, id);
            puts_(&b, "}");
            free(id);
        }
        puts_(&b, "]");
        comm(cb, 0, done(&b), user_data);
    }
    free(ids);
    pthread_mutex_unlock(&mu);
    return r;
}

int TIMProfileModifySelfUserProfile(const char *json_param, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    if (!r && (!json_param || !skip(json_param))) r = TIM_ERR_JSON;
    if (!r) {
        char *nick = member(json_param, "user_profile_item_nick_name");
        if (nick && *nick == '"') pair_add(&nicks, self, nick);
        free(nick);
        comm(cb, 0, NULL, user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* ---- friends: only this process's users exist, so no one else sends requests ---- */
int TIMFriendshipGetFriendProfileList(TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    if (!r) {
        buf b = {0};
        int n = 0;
        puts_(&b, "[");
        for (pair *f = friends; f; f = f->next)
            if (!strcmp(f->a, self)) {
                puts_(&b, n++ ? ",{\"friend_profile_identifier\":\"" : "{\"friend_profile_identifier\":\"");
                puts_(&b, f->b);
                puts_(&b, "\"}");
            }
        puts_(&b, "]");
        comm(cb, 0, done(&b), user_data);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* the friend a parameter names: its first string member */
static int friend_request(const char *json, char **id)
{
    *id = NULL;
    if (!json || !skip(json)) return TIM_ERR_JSON;
    char *q = first_of_kind(json, '"');
    *id = unquote(q);
    free(q);
    return *id && **id ? TIM_SUCC : TIM_ERR_PARAM;
}

int TIMFriendshipAddFriend(const char *json_param, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    char *id = NULL;
    int r = check(1);
    if (!r) r = friend_request(json_param, &id);
    if (!r) {
        pair_add(&friends, self, id);
        buf b = {0};
        puts_(&b, "{\"friend_result_code\":0,\"friend_result_identifier\":\"");
        puts_(&b, id);
        puts_(&b, "\"}");
        comm(cb, 0, done(&b), user_data);
    }
    free(id);
    pthread_mutex_unlock(&mu);
    return r;
}

int TIMFriendshipModifyFriendProfile(const char *json_param, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    char *id = NULL;
    int r = check(1);
    if (!r) r = friend_request(json_param, &id);
    if (!r) comm(cb, pair_find(friends, self, id) ? 0 : ERR_REFUSED, NULL, user_data);
    free(id);
    pthread_mutex_unlock(&mu);
    return r;
}

int TIMFriendshipDeleteFriend(const char *json_param, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    char *ids = NULL;
    if (!r && (!json_param || !skip(json_param) || !(ids = first_of_kind(json_param, '[')))) r = TIM_ERR_JSON;
    if (!r) {
        iter t;
        iter_begin(&t, ids, '[');
        while (iter_next(&t)) {
            char *q = dup_n(t.v, t.ve - t.v), *id = unquote(q);
            if (id) pair_del(&friends, self, id);
            free(q);
            free(id);
        }
        comm(cb, 0, NULL, user_data);
    }
    free(ids);
    pthread_mutex_unlock(&mu);
    return r;
}

int TIMFriendshipGetPendencyList(const char *json_param, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    if (!r && (!json_param || !skip(json_param))) r = TIM_ERR_JSON;
    if (!r)
        comm(cb, 0, strdup("{\"pendency_page_start_time\":0,\"pendency_page_current_seq\":0,\"pendency_page_pendency_info_array\":[]}"), user_data);
    pthread_mutex_unlock(&mu);
    return r;
}

int TIMFriendshipHandleFriendAddRequest(const char *json_param, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    if (!r && (!json_param || !skip(json_param))) r = TIM_ERR_JSON;
    if (!r) comm(cb, ERR_REFUSED, NULL, user_data);
    pthread_mutex_unlock(&mu);
    return r;
}

/* ---- listeners ---- */
#define LISTENER(name, slot) \
    void name(AnyCallback cb, const void *user_data) \
    { \
        pthread_mutex_lock(&mu); \
        listeners[slot].cb = cb; \
        listeners[slot].ud = user_data; \
        pthread_mutex_unlock(&mu); \
    }
LISTENER(TIMAddRecvNewMsgCallback, L_RECV)
LISTENER(TIMSetConvEventCallback, L_CONV)
LISTENER(TIMSetNetworkStatusListenerCallback, L_NET)
LISTENER(TIMSetMsgReadedReceiptCallback, L_READED)
LISTENER(TIMSetMsgRevokeCallback, L_REVOKE)
LISTENER(TIMSetMsgElemUploadProgressCallback, L_PROGRESS)
LISTENER(TIMSetGroupTipsEventCallback, L_TIPS)
LISTENER(TIMSetKickedOfflineCallback, L_KICKED)
LISTENER(TIMSetUserSigExpiredCallback, L_SIG)
LISTENER(TIMSetOnAddFriendCallback, L_ADD_FRIEND)
LISTENER(TIMSetOnDeleteFriendCallback, L_DEL_FRIEND)
LISTENER(TIMSetUpdateFriendProfileCallback, L_FRIEND_PROFILE)
LISTENER(TIMSetFriendAddRequestCallback, L_FRIEND_REQ)
LISTENER(TIMSetMsgUpdateCallback, L_MSG_UPDATE)
