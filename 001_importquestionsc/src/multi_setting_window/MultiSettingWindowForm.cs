/*
 * Shows a settings web page and passes data between it and a second web view. ShowMe loads the
 * page. When the page calls ObtainMultiSettingDataEvent, the form answers with MultiSettingData
 * wrapped in an action result. When it calls SaveMultiSettingEvent, the first argument is sent as
 * a save result to vstoWebView and the form hides. Closing only hides the form, so the owner
 * reuses one instance and must set vstoWebView and MultiSettingData before the page asks for them.
 */
using System.Windows.Forms;
using EO.WebEngine;
using EO.WebBrowser;

using import_questions_c.question;
using import_questions_c.exception;
using import_questions_c.util;
using import_questions_c.window_action;

namespace import_questions_c.multi_setting_window
{
    public partial class MultiSettingWindowForm : Form
    {
        public WebView vstoWebView;
        public WebView multiSettingWebView;
        public string MultiSettingData = string.Empty;

        public MultiSettingWindowForm()
        {
            InitializeComponent();
            StaticInit();
        }

        private void StaticInit()
        {
             
            // These runtime settings apply to the whole process and are set again each time a form
            // is created; remote debugging uses a fixed port.
            EO.WebBrowser.Runtime.RemoteDebugPort = 2288;
            EO.WebBrowser.Runtime.SetDefaultBrowserOptions(new EO.WebEngine.BrowserOptions()
            {
                AllowJavaScriptCloseWindow = true,
                EnableWebSecurity= true,
                AllowPlugins = true
            });

            multiSettingWebView.RegisterJSExtensionFunction("ObtainMultiSettingDataEvent", new EO.WebBrowser.JSExtInvokeHandler(ObtainMultiSettingDataEvent));
            multiSettingWebView.RegisterJSExtensionFunction("SaveMultiSettingEvent", new EO.WebBrowser.JSExtInvokeHandler(SaveMultiSettingEvent));
        }


        private void ObtainMultiSettingDataEvent(object sender, EO.WebBrowser.JSExtInvokeArgs _event)
        {
            string newActionEvent = JsonHelper.SerializeObject(new ActionEventResult(ActionEventType.Obtain_Multi_Setting_Data, MultiSettingData));
            // The reply is injected as a call whose argument is the serialized JSON, so the loaded
            // page must define MultiSettingActionEventResult.
            this.multiSettingWebView.EvalScript("MultiSettingActionEventResult(" + newActionEvent + ");");
        }

        private void SaveMultiSettingEvent(object sender, EO.WebBrowser.JSExtInvokeArgs _event)
        {
            // A first argument that is not a string makes this cast throw InvalidCastException.
            string saveMultiSettingData = (string)_event.Arguments[0];
            string newActionEvent = JsonHelper.SerializeObject(new ActionEventResult(ActionEventType.Save_Multi_Setting_Data, saveMultiSettingData));
            vstoWebView.EvalScript("MultiSettingActionEventResult(" + newActionEvent + ");");
             
            this.Hide();
        }

        public void ShowMe()
        {
            this.multiSettingWebView.Url = UdpClientHelper.udpInfoVO.tkVstoDomain+ "/index.html?startIndex=multiSetting";
            this.Show();
        }

        private void MultiSettingWindowForm_FormClosing(object sender, FormClosingEventArgs _event)
        {
            _event.Cancel = true;
            this.Hide();
        }
    }
}
