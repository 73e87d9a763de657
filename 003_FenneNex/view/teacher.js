// 老师主页面：课件列表、白板、辅助摄像头、屏幕共享。selectPpt 是 C# 端注册的函数，页面不定义它
// 腾讯云一对一（currentRole=0）的辅助摄像头由画面上的镜头按钮开关，C# 端的 addAimCamera 只给大班、小班老师用
document.write('<p>' + (zj || location.search.indexOf('currentRole=0') < 0 ? '<button onclick="addAimCamera(); if (zj) otoAuxStatus(1)">辅助摄像头</button> ' : '') + '<button id=shareBtn onclick="openScreenShare()">屏幕共享</button>'
    + (zj ? '' : ' <button onclick="closeMainShare()">关闭主画面</button>')
    + ' <button onclick="selectPpt(\'baseInit.png\', 0)">空白</button> <button onclick="addBlackBoard()">添加白板</button>'
    + ' <button onclick="turnPage(-1)">上一页</button> <button onclick="turnPage(1)">下一页</button>'
    + ' <span id=shareWins style="display:none"><button onclick="openImWindow()">消息</button>'
    + (location.search.indexOf('currentRole=4') < 0 ? ' <button onclick="openLessonSummaryWindow(); getLessonSummaryCount(0)">课堂总结窗口</button>' : '') + '</span></p><ul id=pptList></ul>');
var ppts = [], thumbs = [], current = -1, page = 1, shareImage = '', rtmpUrl = '';
function showPpts() {
    var ul = $('pptList');
    ul.innerHTML = '';
    ppts.forEach(function (path, i) {
        if (path == null) return;
        var li = document.createElement('li'), img = document.createElement('img'), b = document.createElement('button');
        img.src = thumbs[i] || path; img.width = 64; img.onclick = function () { pick(i); };
        b.textContent = '删除'; b.onclick = function () { removeAt(i); };
        if (i == current) li.style.fontWeight = 'bold';
        li.appendChild(img); li.appendChild(b); ul.appendChild(li);
    });
}
function pick(i) { current = i; page = 1; showPpts(); selectPpt(ppts[i], i); }
function removeAt(i) { var path = ppts[i]; ppts[i] = null; removePpt(i == current ? 1 : 0, path); if (i == current) current = -1; showPpts(); }
function turnPage(step) { if (current < 0) return; page = Math.max(1, page + step); updateCanvasControl(current, page, ''); }
function addPptList(path) { ppts.push(path); showPpts(); }
function updateblankBoard(img, index) { thumbs[index] = img; showPpts(); }
function clearActiveBorder() { current = -1; showPpts(); }
// 共享屏幕时课堂窗口变窄，消息（小班、一对一还有课堂总结）在子窗口里打开
function switchScreenShareOn() { $('shareBtn').disabled = true; $('shareWins').style.display = ''; }
function switchScreenShareOff() { $('shareBtn').disabled = false; $('shareWins').style.display = 'none'; }
function teacherExitRoom() { exitRoom(); }
// 紫晶云：截图共享开始时告知 C# 端截取位置并通知学生端；图片和推流交给会议（外部代码）
function zjShareImageStart() { answer('capture'); answer('notifyRemote'); }
function zjShareImage(img) { shareImage = img; }
function pushRtmp(url, startTime) { rtmpUrl = url; }
