// 课堂总结：载入时调用 currentRole、initLessonSummary（C# 端注册了它们时）；C# 端执行 currentRoleCall、initLessonSummaryDicuss、refreshLessonSummaryMsg
document.write('<ul id=sumList></ul><div id=sumAdd style="display:none"><textarea id=sumText></textarea><button onclick="addSummary()">添加总结</button></div>');
var sumEditor = 0;
function el(id) { return document.getElementById(id); }
function currentRoleCall(role) { el('sumAdd').style.display = role == 1 ? '' : 'none'; }
function initLessonSummaryDicuss(reader) { sumEditor = reader == 0; el('sumList').innerHTML = ''; }
function refreshLessonSummaryMsg(text) {
    var list = JSON.parse(text), ul = el('sumList');
    if (!(list instanceof Array)) list = list.data || [];
    ul.innerHTML = '';
    list.forEach(function (item) {
        var li = document.createElement('li'), b = document.createElement('button');
        li.textContent = item.content + ' — ' + item.userName + ' ';
        b.textContent = '删除';
        b.onclick = function () { delSummary(String(item.id)); };
        if (sumEditor) li.appendChild(b);
        ul.appendChild(li);
    });
}
function addSummary() { var t = el('sumText').value; if (t) { sendLessonSummary(t); el('sumText').value = ''; } }
if (window.initLessonSummary) { currentRole(); initLessonSummary(); }
