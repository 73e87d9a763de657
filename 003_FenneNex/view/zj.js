// 紫晶云会议的页面部分。会议本身是外部代码：页面只按 C# 端调用的次序应答，应答和真实会议一样在调用返回之后才到。
// 载入 → ZJLoadInitComplete；initService → ZJSeveiceLoadComplete；通话中网络断开 → callDisconnected
var inCall = 0;
function answer(name) { setTimeout(function () { window[name](); }, 0); }
function initService(mcuHost, sipKey, hostPin, guestPin, nickName, userId, reloadFlag, rtmpName, definition) { answer('ZJSeveiceLoadComplete'); }
function exitRoom() { inCall = 0; }
if (location.search.indexOf('servicetype=1') < 0) {
    addEventListener('load', function () { ZJLoadInitComplete(); });
    addEventListener('offline', function () { if (inCall) callDisconnected('offline'); });
}
