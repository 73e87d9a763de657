/*
 * Fills the imported ClassListModel once. The first call shows a placeholder greeting, then a
 * background task fetches user info as JSON, replaces the name with petName and passes userId, as
 * text, with nickName to RoomManagerService.setNickName.
 */
using FenneNex.live;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace FenneNex
{
    [Export]
    public class ClassListService
    {

        [Import]
        private AppConfig appConfig { get; set; }

        [Import]
        private ClassListModel classListModel { get; set; }

        [Import]
        private EOBrowser eoBrowser { get; set; }

        public void Init()
        {
            // The flag is set before the task starts, so a second call returns at once even while
            // the first fetch is still running.
            if (classListModel.initOver) return;
            classListModel.initOver = true;
            classListModel.UserName = "欢迎回来！";
            new Task(() =>
            {
                JObject jsonUserInfo = eoBrowser.GetAsJson(appConfig.UserInfoUrl);
                // A null response leaves the greeting in place.
                if (jsonUserInfo != null)
                {
                    classListModel.UserName = (string)jsonUserInfo["petName"];
                    //设置个人昵称
                    RoomManagerService.setNickName(string.Format("{0}", (long)jsonUserInfo["userId"]), (string)jsonUserInfo["nickName"]);
                }
            }).Start();
        }
    }
}
