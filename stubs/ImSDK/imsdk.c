/* Stand-in for the native IM SDK (ImSDK.dll / libImSDK.so): the C functions of NativeTIm that the
 * client calls (config, init, the listeners, login and logout, sending a message, quitting a
 * group). Logins, groups and messages are kept by the backend stand-in (stubs/TalviRixServer,
 * ImApi.cs), which this library reaches over loopback with plain HTTP/1.0 at the address in the
 * environment variable IMSDK_SERVER, read by TIMInit (default http://127.0.0.1:5000, the README's
 * server address). While a user is logged in, a poll thread waits on the server for what reaches
 * that user (other members' messages and notices, recalls, group tips, being kicked offline by a
 * login of the same user elsewhere) and hands it to the listener the client set. Callbacks run
 * after the call returns, on one worker thread, in order. All strings are UTF-8 JSON. JSON
 * arguments may arrive without a closing NUL (the client passes bare byte arrays), so they are
 * read up to the end of their first value. */
#include <netdb.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

typedef void (*TIMCommCallback)(int32_t code, const char *desc, const char *json_params, const void *user_data);
typedef void (*TIMJsonCallback)(const char *json, const void *user_data);
typedef void (*TIMNetworkStatusCallback)(int status, int32_t code, const char *desc, const void *user_data);
typedef void (*TIMKickedOfflineCallback)(const void *user_data);
typedef void (*AnyCallback)(void);

enum { TIM_SUCC = 0, TIM_ERR_SDKUNINIT = -1, TIM_ERR_NOTLOGIN = -2, TIM_ERR_JSON = -3, TIM_ERR_PARAM = -4, TIM_ERR_CONV = -5 };
enum { CONV_GROUP = 2 };
#define ERR_NETWORK 6002 /* callback code: the server could not be reached */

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

/* s as a JSON string */
static void putq(buf *b, const char *s)
{
    char esc[8];
    put(b, "\"", 1);
    for (; *s; s++) {
        unsigned char c = (unsigned char)*s;
        if (c == '"' || c == '\\') { put(b, "\\", 1); put(b, s, 1); }
        else if (c < 0x20) { snprintf(esc, sizeof esc, "\\u%04x", c); puts_(b, esc); }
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

/* ---- the server ---- */
static char host[256] = "127.0.0.1", port[16] = "5000";

/* host and port from IMSDK_SERVER ("http://host:port/..." or "host:port") */
static void read_address(void)
{
    const char *a = getenv("IMSDK_SERVER"), *colon, *end;
    if (!a || !*a) return;
    if (strstr(a, "://")) a = strstr(a, "://") + 3;
    end = a + strcspn(a, "/");
    colon = memchr(a, ':', end - a);
    snprintf(host, sizeof host, "%.*s", (int)((colon ? colon : end) - a), a);
    snprintf(port, sizeof port, "%.*s", colon ? (int)(end - colon - 1) : 2, colon ? colon + 1 : "80");
}

/* POSTs the JSON body to /im/<op>; the reply's code, its data (malloc'd) in *data. A server that
 * can't be reached gives ERR_NETWORK. */
static int call(const char *op, const char *body, char **data)
{
    struct addrinfo hints = { .ai_family = AF_UNSPEC, .ai_socktype = SOCK_STREAM }, *ai;
    int fd = -1, code = ERR_NETWORK;
    *data = NULL;
    if (getaddrinfo(host, port, &hints, &ai)) return code;
    if ((fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol)) >= 0 && connect(fd, ai->ai_addr, ai->ai_addrlen)) {
        close(fd);
        fd = -1;
    }
    freeaddrinfo(ai);
    if (fd < 0) return code;
    char head[512];
    int n = snprintf(head, sizeof head, "POST /im/%s HTTP/1.0\r\nHost: %s:%s\r\nContent-Type: application/json\r\nContent-Length: %zu\r\n\r\n",
        op, host, port, strlen(body));
    buf rq = {0}, rs = {0};
    put(&rq, head, n);
    puts_(&rq, body);
    for (size_t sent = 0; sent < rq.n;) {
        ssize_t k = send(fd, rq.p + sent, rq.n - sent, MSG_NOSIGNAL);
        if (k <= 0) break;
        sent += k;
    }
    char chunk[4096];
    for (ssize_t k; (k = recv(fd, chunk, sizeof chunk, 0)) > 0;) put(&rs, chunk, k);
    close(fd);
    /* "HTTP/1.x 200 ...", then the body: "<code>\n<data>" */
    char *text = rs.p ? strstr(rs.p, "\r\n\r\n") : NULL;
    if (text && !strncmp(rs.p + 8, " 200", 4)) {
        text += 4;
        code = atoi(text);
        char *nl = strchr(text, '\n');
        *data = strdup(nl ? nl + 1 : "");
    }
    free(rq.p);
    free(rs.p);
    return code;
}

/* ---- callback queue and worker ---- */
enum { JOB_COMM, JOB_JSON, JOB_NET, JOB_KICKED };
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
        case JOB_NET: ((TIMNetworkStatusCallback)j->cb)(j->arg, j->code, j->desc, j->ud); break;
        case JOB_KICKED: ((TIMKickedOfflineCallback)j->cb)(j->ud); break;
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
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int inited;
static char *config, *session;

/* the listeners set by the TIMSet...Callback functions */
enum { L_RECV, L_CONV, L_NET, L_READED, L_REVOKE, L_PROGRESS, L_TIPS, L_KICKED, L_SIG, L_ADD_FRIEND, L_DEL_FRIEND,
    L_FRIEND_PROFILE, L_FRIEND_REQ, L_MSG_UPDATE, L_COUNT };
static struct { AnyCallback cb; const void *ud; } listeners[L_COUNT];
#define listener(slot) listeners[slot].cb, 0, 0, NULL
#define ud_of(slot) listeners[slot].ud

static int check(int need_login)
{
    if (!inited) return TIM_ERR_SDKUNINIT;
    if (need_login && !session) return TIM_ERR_NOTLOGIN;
    return TIM_SUCC;
}

/* {"session":"<s>"<rest>} */
static char *with_session(const char *s, const char *rest)
{
    buf b = {0};
    puts_(&b, "{\"session\":");
    putq(&b, s);
    puts_(&b, rest);
    puts_(&b, "}");
    return done(&b);
}

/* ends the session on the server; its poll thread then stops */
static void end_session(char *s)
{
    char *body = with_session(s, ""), *data;
    call("logout", body, &data);
    free(body);
    free(data);
    free(s);
}

/* the poll thread of one session: hands each event to its listener until the session ends */
static void *poll_loop(void *arg)
{
    char *mine = arg, *body = with_session(mine, ""), *data;
    for (int live = 1; live;) {
        int code = call("poll", body, &data);
        pthread_mutex_lock(&mu);
        live = session && !strcmp(session, mine) && code != 6014;
        for (char *line = data, *next; live && line && *line; line = next) {
            next = strchr(line, '\n');
            if (next) *next++ = 0;
            char *json = strchr(line, ' ');
            json = strdup(json ? json + 1 : "");
            if (!strncmp(line, "recv ", 5)) post(JOB_JSON, listener(L_RECV), json, ud_of(L_RECV));
            else if (!strncmp(line, "revoke ", 7)) post(JOB_JSON, listener(L_REVOKE), json, ud_of(L_REVOKE));
            else if (!strncmp(line, "tips ", 5)) post(JOB_JSON, listener(L_TIPS), json, ud_of(L_TIPS));
            else if (!strncmp(line, "kicked ", 7)) {
                free(json);
                post(JOB_KICKED, listener(L_KICKED), NULL, ud_of(L_KICKED));
                free(session);
                session = NULL;
                live = 0;
            } else free(json);
        }
        pthread_mutex_unlock(&mu);
        free(data);
        if (live && code == ERR_NETWORK) usleep(500 * 1000);
    }
    free(body);
    free(mine);
    return NULL;
}

/* ---- init, config, login ---- */
int TIMInit(uint64_t sdk_app_id, const char *json_sdk_config)
{
    (void)json_sdk_config;
    if (!sdk_app_id) return TIM_ERR_PARAM;
    pthread_mutex_lock(&mu);
    read_address();
    inited = 1;
    pthread_mutex_unlock(&mu);
    return TIM_SUCC;
}

int TIMUninit(void)
{
    pthread_mutex_lock(&mu);
    int was = inited;
    char *s = session;
    inited = 0;
    session = NULL;
    memset(listeners, 0, sizeof listeners);
    pthread_mutex_unlock(&mu);
    if (s) end_session(s);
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

int TIMSetConfig(const char *json_config, TIMCommCallback cb, const void *user_data)
{
    if (!json_config || !skip(json_config)) return TIM_ERR_JSON;
    pthread_mutex_lock(&mu);
    free(config);
    config = strndup(json_config, skip(json_config) - json_config);
    comm(cb, 0, strdup(config), user_data);
    pthread_mutex_unlock(&mu);
    return TIM_SUCC;
}

/* A login of a user who is logged in elsewhere kicks that login offline (the server does so). */
int TIMLogin(const char *user_id, const char *user_sig, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(0);
    char *old = session;
    if (!r && (!user_id || !*user_id || !user_sig || !*user_sig)) r = TIM_ERR_PARAM;
    if (!r) session = NULL;
    pthread_mutex_unlock(&mu);
    if (r) return r;
    if (old) end_session(old);
    buf b = {0};
    puts_(&b, "{\"user\":");
    putq(&b, user_id);
    puts_(&b, ",\"sig\":");
    putq(&b, user_sig);
    puts_(&b, "}");
    char *data;
    int code = call("login", done(&b), &data);
    free(b.p);
    pthread_mutex_lock(&mu);
    if (!code) {
        pthread_t t;
        session = strdup(data);
        pthread_create(&t, NULL, poll_loop, strdup(session));
        pthread_detach(t);
        post(JOB_NET, listener(L_NET), NULL, ud_of(L_NET)); /* connected */
    }
    comm(cb, code, NULL, user_data);
    pthread_mutex_unlock(&mu);
    free(data);
    return TIM_SUCC;
}

int TIMLogout(TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    char *s = session;
    if (!r) {
        session = NULL;
        comm(cb, 0, NULL, user_data);
    }
    pthread_mutex_unlock(&mu);
    if (!r) end_session(s);
    return r;
}

/* ---- messages and groups: the server checks membership and mutes ---- */

/* calls op with the session and rest, then answers cb with the code and, on success, the data */
static int session_call(const char *op, const char *rest, TIMCommCallback cb, const void *user_data)
{
    pthread_mutex_lock(&mu);
    int r = check(1);
    char *body = r ? NULL : with_session(session, rest);
    pthread_mutex_unlock(&mu);
    if (r) return r;
    char *data;
    int code = call(op, body, &data);
    free(body);
    if (code) { free(data); data = NULL; }
    comm(cb, code, data, user_data);
    return TIM_SUCC;
}

int TIMMsgSendNewMsg(const char *conv_id, int conv_type, const char *json_msg_param, TIMCommCallback cb, const void *user_data)
{
    const char *end;
    if (!conv_id || !*conv_id || conv_type != CONV_GROUP) return inited ? TIM_ERR_CONV : TIM_ERR_SDKUNINIT;
    if (!json_msg_param || !(end = skip(json_msg_param))) return inited ? TIM_ERR_JSON : TIM_ERR_SDKUNINIT;
    buf b = {0};
    puts_(&b, ",\"conv_id\":");
    putq(&b, conv_id);
    puts_(&b, ",\"conv_type\":2,\"message\":");
    put(&b, json_msg_param, end - json_msg_param);
    int r = session_call("send", done(&b), cb, user_data);
    free(b.p);
    return r;
}

int TIMGroupQuit(const char *group_id, TIMCommCallback cb, const void *user_data)
{
    if (!group_id || !*group_id) return inited ? TIM_ERR_PARAM : TIM_ERR_SDKUNINIT;
    buf b = {0};
    puts_(&b, ",\"group\":");
    putq(&b, group_id);
    int r = session_call("quit", done(&b), cb, user_data);
    free(b.p);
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
