/* Stand-in for the native half of ManageILiveSdk.dll, the C++/CLI wrapper of the native live video
 * SDK (not served by any package registry). The client hands the SDK its callbacks through the
 * three setters (cdecl); the stand-in keeps them. The managed half (ManageILiveSdk.Managed.dll,
 * iLiveNative) gives the SDK's (code, type) answers through callSdkPFun. It has no members and no
 * messages, so the member-status and IM callbacks are kept and never called. Built into
 * ManageILiveSdk.dll by x86_64-w64-mingw32-gcc (ManageILiveSdk.csproj). */

typedef void (*SdkCall)(int code, int type);
typedef void (*MemStatusCall)(int type, char *userId);
typedef void (*ImMsgCall)(int p2p, char *sender, char *cmdType, char *nickName, char *msg, char *fromReal, int seqNo);

static SdkCall sdkCall;
static MemStatusCall memStatusCall;
static ImMsgCall imMsgCall;

__declspec(dllexport) int setSdkCallPFun(SdkCall pfun)
{
    sdkCall = pfun;
    return 0;
}

__declspec(dllexport) int setmemStatusCallPFun(MemStatusCall pfun)
{
    memStatusCall = pfun;
    return 0;
}

__declspec(dllexport) int setImMsgCallPFun(ImMsgCall pfun)
{
    imMsgCall = pfun;
    return 0;
}

/* The SDK's answer to a call, to the callback the client set (none before it is set). */
__declspec(dllexport) void callSdkPFun(int code, int type)
{
    if (sdkCall)
        sdkCall(code, type);
}
