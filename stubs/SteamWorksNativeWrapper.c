/*
 * Stand-in for SteamWorksNativeWrapper.dll and the Steam client behind it, which these machines
 * lack. It exports the cdecl functions that SWManager declares (a bool is an int) and keeps a
 * started app's achievements and cloud files under userdata/<appid>/ in the working directory,
 * where steam_appid.txt names the app. CEG, the DRM licence check, always refuses.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

static int g_appId = 0; /* 0 while not started */
static char g_path[4096];

static int readAppId(void)
{
    int appId = 0;
    FILE *f = fopen("steam_appid.txt", "r");
    if (f)
    {
        if (fscanf(f, "%d", &appId) != 1)
            appId = 0;
        fclose(f);
    }
    return appId;
}

/* userdata/<appid>/<sub>, made if missing; the name below it goes in g_path too. */
static const char *appPath(const char *sub, const char *name)
{
    mkdir("userdata", 0777);
    snprintf(g_path, sizeof g_path, "userdata/%d", g_appId);
    mkdir(g_path, 0777);
    snprintf(g_path, sizeof g_path, "userdata/%d/%s", g_appId, sub);
    mkdir(g_path, 0777);
    if (name)
        snprintf(g_path, sizeof g_path, "userdata/%d/%s/%s", g_appId, sub, name);
    return g_path;
}

int SteamSDKWrapper_IsSteamInited(void) { return g_appId > 0; }

int SteamSDKWrapper_RestartAppIfNecessary(int appId) { return readAppId() != appId; }

int SteamSDKWrapper_InitCEGLibrary(void) { return 0; }

int SteamSDKWrapper_TermCEGLibrary(void) { return 0; }

int SteamSDKWrapper_Init(void)
{
    g_appId = readAppId();
    if (g_appId < 0)
        g_appId = 0;
    return g_appId > 0;
}

int SteamSDKWrapper_Shutdown(void)
{
    g_appId = 0;
    return 1;
}

static int isRecorded(const char *file, const char *name)
{
    char line[1024];
    int found = 0;
    FILE *f = fopen(file, "r");
    if (!f)
        return 0;
    while (!found && fgets(line, sizeof line, f))
    {
        line[strcspn(line, "\n")] = '\0';
        found = strcmp(line, name) == 0;
    }
    fclose(f);
    return found;
}

int SteamSDKWrapper_UnlockAchievement(const char *name)
{
    if (!g_appId || !name || !*name)
        return 0;
    const char *file = appPath("stats", "achievements");
    if (!isRecorded(file, name))
    {
        FILE *f = fopen(file, "a");
        if (!f)
            return 0;
        fprintf(f, "%s\n", name);
        fclose(f);
    }
    return 1;
}

int SteamSDKWrapper_IsAchievementUnlocked(const char *name, int *achieved)
{
    if (!g_appId || !name)
        return 0;
    *achieved = isRecorded(appPath("stats", "achievements"), name);
    return 1;
}

int SteamSDKWrapper_IsCloudEnabled(void) { return g_appId > 0; }

/* Whether the app is started and its cloud file exists; st is filled when it does. */
static int statRemote(const char *fileName, struct stat *st)
{
    return g_appId && stat(appPath("remote", fileName), st) == 0;
}

int SteamSDKWrapper_GetFileSize(const char *fileName)
{
    struct stat st;
    return statRemote(fileName, &st) ? (int)st.st_size : 0;
}

long long SteamSDKWrapper_GetTimestamp(const char *fileName)
{
    struct stat st;
    return statRemote(fileName, &st) ? (long long)st.st_mtime : 0;
}

int SteamSDKWrapper_WriteFile(const char *fileName, const void *pData, int byteCount)
{
    if (!g_appId || byteCount < 0)
        return 0;
    FILE *f = fopen(appPath("remote", fileName), "wb");
    if (!f)
        return 0;
    int written = (int)fwrite(pData, 1, (size_t)byteCount, f) == byteCount;
    return fclose(f) == 0 && written;
}

int SteamSDKWrapper_ReadFile(const char *fileName, void *pData, int byteCount)
{
    if (!g_appId || byteCount <= 0)
        return 0;
    FILE *f = fopen(appPath("remote", fileName), "rb");
    if (!f)
        return 0;
    int read = (int)fread(pData, 1, (size_t)byteCount, f);
    fclose(f);
    return read;
}

int SteamSDKWrapper_DeleteFile(const char *fileName)
{
    return g_appId && remove(appPath("remote", fileName)) == 0;
}

const char *SteamSDKWrapper_GetUserDataFolder(void)
{
    static char folder[4096];
    if (!g_appId)
        return NULL;
    const char *local = appPath("local", NULL);
    if (!realpath(local, folder))
        return NULL;
    return folder;
}
