/*
 * Stand-in for the GCloud SDK's native core (libgcloudcore), not the SDK's code: the entry points
 * that the project's GCloudCore calls. It keeps what it is given and answers from that: init fails
 * while no game id is set, seturl fails on an empty URL, clear forgets the URL and release undoes
 * init. A C# bool return is marshalled as a 4-byte int.
 */
#include <string.h>

#define GCLOUDCORE_ERROR_NO_GAME_ID 1

static char game_id[256];
static char config_url[2048];
static char channel_id[256];
static char open_id[256];
static int initialized;
static int plugins_started;
static int log_level;
static int log_mode;

static int keep(char *to, size_t size, const char *from)
{
    if (from == NULL || from[0] == '\0') {
        return 0;
    }
    strncpy(to, from, size - 1);
    to[size - 1] = '\0';
    return 1;
}

int gcloudcore_set_gameid(const char *gameid)
{
    return keep(game_id, sizeof game_id, gameid);
}

int gcloudcore_init(const unsigned char *buff, int size)
{
    (void)buff;
    (void)size;
    if (game_id[0] == '\0') {
        return GCLOUDCORE_ERROR_NO_GAME_ID;
    }
    initialized = 1;
    return 0;
}

int gcloudcore_plugin_startup(void)
{
    plugins_started = initialized;
    return plugins_started;
}

void GCloudCore_SetABaseLogLevel(int level)
{
    log_level = level;
}

void GCloudCore_SetABaseLogMode(int mode)
{
    log_mode = mode;
}

int gcloudcore_configure_seturl(const char *url)
{
    return keep(config_url, sizeof config_url, url);
}

int gcloudcore_configure_clear(void)
{
    config_url[0] = '\0';
    return 1;
}

void gcloudcore_setUserInfo(const char *channelid, const char *openid)
{
    channel_id[0] = open_id[0] = '\0';
    keep(channel_id, sizeof channel_id, channelid);
    keep(open_id, sizeof open_id, openid);
}

void gcloudcore_releaseInstance(void)
{
    initialized = 0;
    plugins_started = 0;
}
