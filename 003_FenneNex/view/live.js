// 课堂主页面（老师、学生各角色）共用。地址参数 servicetype=0 是紫晶云（视频在页面的会议里），1 是腾讯云（视频在页面外）
function $(id) { return document.getElementById(id); }
var zj = location.search.indexOf('servicetype=0') >= 0, classTime = 0, summaryShown = false;
document.write('<p><span id=liveStatus>未上课</span> <span id=timing></span> <button onclick="toggleSummary()">课堂总结 <span id=sumCount></span></button></p><div id=vd style="position:absolute"></div>');
function setLiveClass(status) { $('liveStatus').innerText = status == '1' ? '上课中' : '未上课'; }
function showTiming() {
    if (classTime) return;
    classTime = new Date();
    setInterval(function () { var s = Math.floor((new Date() - classTime) / 1000); $('timing').innerText = Math.floor(s / 60) + ':' + ('0' + s % 60).slice(-2); }, 1000);
}
function getLessonSummaryCount(count) { $('sumCount').innerText = count > 0 ? count : ''; }
function toggleSummary() {
    summaryShown = !summaryShown;
    if ($('summary')) $('summary').style.display = summaryShown ? '' : 'none';
    getLessonSummaryCount(0);
    showLessonSummary(summaryShown ? '1' : '0');
}
// 紫晶云：视频区域位置、开始通话、IM 登录、入群与发消息（IM 也是外部代码，收到的消息由它交给 recvMsg）
function initVdLayout(left, top, width, height) { var s = $('vd').style; s.left = left + 'px'; s.top = top + 'px'; s.width = width + 'px'; s.height = height + 'px'; }
function startCall(cameraId, micId) { inCall = 1; answer('OnStartCallOK'); }
function webimLogin(userId, imAppId, userSig) { answer('tcImLoginCallBack'); }
function applyJoinGroup(groupId) { }
function sendMsg(text) { }
function zjShareImageStop() { }
