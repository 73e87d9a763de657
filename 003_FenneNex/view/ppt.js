// 课件和白板的显示（老师的共享页面；紫晶云时在老师主页面）：C# 端执行 switchPPT、updateCanvasControlInner；保存白板调用 saveCanvas
function $(id) { return document.getElementById(id); }
document.write('<img id=slide style="display:none;max-width:100%"><div id=boardBox style="display:none"><canvas id=board width=800 height=450 style="border:1px solid"></canvas><br><button onclick="saveBoard()">保存白板</button></div>');
var pptDir = '', boardIndex = 0, drawing = 0, pen = $('board').getContext('2d');
function showSlide(src) { $('slide').src = src; $('slide').style.display = src ? '' : 'none'; }
// dir 是课件图片的文件夹（"baseInit.png" 为空白底图，"" 为白板），num 是幻灯片张数，eoWeb 是页面传给 selectPpt 的序号
function switchPPT(dir, num, eoWeb) {
    pptDir = num > 0 ? dir : ''; boardIndex = eoWeb;
    showSlide(pptDir && 'file:///' + dir + '幻灯片1.JPG');
    pen.clearRect(0, 0, 800, 450);
    $('boardBox').style.display = dir == '' ? '' : 'none';
}
function updateCanvasControlInner(pptId, page, img) { if (img || pptDir) showSlide(img || 'file:///' + pptDir + '幻灯片' + page + '.JPG'); }
function saveBoard() { saveCanvas($('board').toDataURL(), 'blankBoard_' + boardIndex); }
$('board').onmousedown = function (e) { drawing = 1; pen.beginPath(); pen.moveTo(e.offsetX, e.offsetY); };
$('board').onmousemove = function (e) { if (drawing) { pen.lineTo(e.offsetX, e.offsetY); pen.stroke(); } };
addEventListener('mouseup', function () { drawing = 0; });
