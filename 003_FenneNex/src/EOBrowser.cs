/*
 * Wraps an EO.WebBrowser WebView, created on a ThreadRunner thread, as a blocking HTTP client, and
 * supplies static helpers that configure browser views used elsewhere. Each request method builds
 * a Request inside threadRunner.Send, loads it in the shared webView, waits on the NavigationTask,
 * and copies the HTTP status and page text into an EOResponse for the caller. GetAsJson and
 * GetAsJsonArray add Newtonsoft parsing on top of Get. The static constructor sets the license and
 * engine options once, before any instance creates its WebView. InitCommonEvent and InitLiveEvent
 * attach handlers to views supplied by callers, and the static pdfFlag links the navigation and
 * context-menu handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EO.WebBrowser;
using EO.Base;
using Newtonsoft.Json.Linq;
using FenneNex.live;
using System.ComponentModel.Composition; //通过NuGet安装不了

namespace FenneNex
{
    using  EO.WebBrowser.Wpf;
    [Export]
    public class EOBrowser
    {

        /// <summary>
        /// Owns the thread on which webView was created; each request method in this class runs its
        /// body through threadRunner.Send so the view is used from that thread.
        /// </summary>
        private ThreadRunner threadRunner;
        WebView webView;
        /// <summary>
        /// Static, so it is shared by every view wired through InitCommonEvent: BeforeNavigate sets
        /// it to 1 when the target URL ends in .pdf and to 0 otherwise, and BeforeContextMenu reads
        /// it to decide whether to offer the back item.
        /// </summary>
        static int pdfFlag = 0;
        public EOBrowser()
        {
            threadRunner = new ThreadRunner();
            webView = threadRunner.CreateWebView();
        }

        /// <summary>
        /// Tries up to five times to evaluate jsCmd while the view reports CanEvalScript;
        /// exceptions are only printed. If no attempt succeeded and the view IsReady, the script is
        /// queued with QueueScriptCall instead; otherwise it is dropped without notice.
        /// </summary>
        public static void wrapEvalScript(EO.WebBrowser.WebView curWebView, String jsCmd)
        {
            bool evaluated = false;
            for (int i = 0; i < 5; i++)
            {
                if (curWebView.CanEvalScript)
                {
                    try
                    {
                        curWebView.EvalScript(jsCmd);
                        evaluated = true;
                        break;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }

                // The wait grows linearly and is skipped after a success: i = 0 waits 10 ms and i
                // = 4 waits 50 ms, so five misses cost 150 ms in total.
                System.Threading.Thread.Sleep(10 * (i + 1));
            }
            if (!evaluated)
            {
                if (curWebView.IsReady)
                {
                    curWebView.QueueScriptCall(jsCmd);
                }
            }
        }
        /**type 1 UP */
        public EOResponse Post(string url, Dictionary<string, string> parameters = null, int type = 0)
        {
            // Sends a form-style POST with each dictionary entry added through PostData.AddValue;
            // type 1 adds the X-Auth-Source: UP header, and any other value adds nothing. result
            // is created outside the delegate, and the code relies on Send finishing the delegate
            // before result is returned; if loading throws, Status and Content keep their
            // defaults.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "POST";
                if (type == 1)
                    request.Headers.Add("X-Auth-Source", "UP");
                if (parameters != null)
                {
                    foreach (var keyPair in parameters)
                    {
                        request.PostData.AddValue(keyPair.Key, keyPair.Value);
                    }
                }

                try
                {
                    // The cast to NavigationTask exposes HttpStatusCode. WaitOne blocks until the
                    // load finishes, and GetText then reads the text of the page the view now
                    // shows, so Content is page text rather than raw response bytes.
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);
                    t.WaitOne();
                    result.Status = t.HttpStatusCode;
                    result.Content = t.WebView.GetText();
                }
                catch (Exception e)
                {
                }
            });

            return result;
        }

        public EOResponse PostHeader(string url, string parameters)
        {
            // Posts a JSON string as a raw UTF-8 body, with Content-Type added through the header
            // collection; a null parameters string sends the POST with no body.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "POST";
                request.Headers.Add("Content-Type", "application/json");
                if (parameters != null)
                {
                    request.PostData.Add(new PostDataItem(Encoding.UTF8.GetBytes(parameters)));
                }

                try
                {
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);
                    t.WaitOne();
                    result.Status = t.HttpStatusCode;
                    result.Content = t.WebView.GetText();
                }
                catch (Exception e)
                {
                }
            });

            return result;
        }

        public EOResponse PutStream(string url, string parameters)
        {
            // Same steps as PostHeader: a POST request with an explicit JSON Content-Type header
            // and a raw UTF-8 body.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "POST";
                request.Headers.Add("Content-Type", "application/json");
                if (parameters != null)
                {
                    request.PostData.Add(new PostDataItem(Encoding.UTF8.GetBytes(parameters)));
                }

                try
                {
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);
                    t.WaitOne();
                    result.Status = t.HttpStatusCode;
                    result.Content = t.WebView.GetText();
                }
                catch (Exception e)
                {
                }
            });

            return result;
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public EOResponse Delete(string url)
        {
            // Sends a DELETE with a JSON Content-Type header and no body; status and page text are
            // captured in the same way as in the other request methods.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "DELETE";
                request.Headers.Add("Content-Type", "application/json");

                try
                {
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);
                    t.WaitOne();
                    result.Status = t.HttpStatusCode;
                    result.Content = t.WebView.GetText();
                }
                catch (Exception e)
                {
                }
            });

            return result;
        }

        public EOResponse Put(string url, Dictionary<string, string> parameters = null, int type = 0)
        {
            // Form-style counterpart of the dictionary Post, with the same AddValue loop and the
            // same optional UP header; only the method name differs.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "PUT";
                if (type == 1)
                    request.Headers.Add("X-Auth-Source", "UP");
                if (parameters != null)
                {
                    foreach (var keyPair in parameters)
                    {
                        request.PostData.AddValue(keyPair.Key, keyPair.Value);
                    }
                }

                try
                {
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);
                    t.WaitOne();
                    result.Status = t.HttpStatusCode;
                    result.Content = t.WebView.GetText();
                }
                catch (Exception e)
                {
                }
            });

            return result;
        }

        /// <summary>
        /// 这个接口很重要，向服务器发起http请求发起http_post(Content_type = Application/json)请求。
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public EOResponse Post(string url, string parameters)
        {
            // Unlike PostHeader, this sets the JSON content type through request.ContentType; the
            // body is the UTF-8 bytes of parameters, or empty when it is null.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                if (parameters != null)
                {
                    request.PostData.Add(new PostDataItem(Encoding.UTF8.GetBytes(parameters)));
                }

                try
                {
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);
                    t.WaitOne();
                    result.Status = t.HttpStatusCode;
                    result.Content = t.WebView.GetText();
                }
                catch (Exception e)
                {
                }
            });

            return result;
        }

        public EOResponse PostMix(string url, string parameters)
        {
            // Posts the UTF-8 bytes of parameters without setting any content type, so the body
            // format is whatever the caller encoded into the string.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "POST";
                if (parameters != null)
                {
                    request.PostData.Add(new PostDataItem(Encoding.UTF8.GetBytes(parameters)));
                }

                try
                {
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);
                    t.WaitOne();
                    result.Status = t.HttpStatusCode;
                    result.Content = t.WebView.GetText();
                }
                catch (Exception e)
                {
                }
            });

            return result;
        }

        /// <summary>
        /// put请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public EOResponse Put(string url, string parameters)
        {
            // Sends parameters as a raw UTF-8 body with no content type header; a null string
            // leaves the body empty.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "Put";
                if (parameters != null)
                {
                    request.PostData.Add(new PostDataItem(Encoding.UTF8.GetBytes(parameters)));
                }

                try
                {
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);
                    t.WaitOne();
                    result.Status = t.HttpStatusCode;
                    result.Content = t.WebView.GetText();
                }
                catch (Exception e)
                {
                }
            });

            return result;
        }

        /**
         * 专门用于心跳回报，不等反馈
         */
        public EOResponse PostAsync(string url, string parameters)
        {
            // Posts JSON like Post(string, string), but waits only briefly for the NavigationTask
            // and never fills result, so the returned EOResponse always carries default Status and
            // Content. Send still blocks the caller until the delegate, including that short wait,
            // finishes. Failures are logged with the URL and time.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                if (parameters != null)
                {
                    request.PostData.Add(new PostDataItem(Encoding.UTF8.GetBytes(parameters)));
                }

                try
                {
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);

                    t.WaitOne(10);
                }
                catch (Exception e)
                {
                    LogUtil.LogOut(" PostAsync "+url+" T "+DateTime.Now+" "+ e.Message);
                }
            });
            return result;
        }

        /// <summary>
        /// Get 方式访问url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public EOResponse Get(string url)
        {
            // A plain GET with no headers or body; GetAsJson and GetAsJsonArray build on its
            // Status and Content.
            EOResponse result = new EOResponse();
            threadRunner.Send(delegate()
            {
                Request request = new Request(url);
                request.Method = "GET";

                try
                {
                    NavigationTask t = (NavigationTask)webView.LoadRequest(request);
                    t.WaitOne();
                    result.Status = t.HttpStatusCode;
                    result.Content = t.WebView.GetText();
                }
                catch (Exception e)
                {
                }
            });

            return result;
        }

        public JObject GetAsJson(string url)
        {
            // Returns null for any status other than 200, including the default status left when
            // Get failed before it captured one. A 200 response whose text is not a JSON object
            // makes JObject.Parse throw to the caller.
            EOResponse r = this.Get(url);
            if (r.Status == 200)
            {
                return JObject.Parse(r.Content);
            }
            else
                return null;
        }

        public JArray GetAsJsonArray(string url)
        {
            // Uses the same rule as GetAsJson but expects a top-level JSON array; an object body
            // or non-JSON text throws from JArray.Parse.
            EOResponse r = this.Get(url);
            if (r.Status == 200)
            {
                return JArray.Parse(r.Content);
            }
            else
                return null;
        }


        /// <summary>
        /// Runs once, before the first instance is built or a static member is used; the license is
        /// applied before StaticInit sets runtime options, and both come before the ThreadRunner
        /// and WebView made by the instance constructor.
        /// </summary>
        static EOBrowser()
        {
            License();
            StaticInit();
        }

        public static void InitCommonEvent(WebView webView, String defaultDownloadDir = "C://",int type=0)
        {

           
            // Permission requests from the page are granted automatically; BeforeRequestLoad gets
            // a handler with an empty body.
            webView.BeforeRequestLoad += (object sender, EO.WebBrowser.BeforeRequestLoadEventArgs e) =>
            {
            };

            webView.RequestPermissions += (object sender, EO.WebBrowser.RequestPermissionEventArgs e) =>
            {
                e.Allow();
            };
            webView.BeforeContextMenu += (object sender, EO.WebBrowser.BeforeContextMenuEventArgs e) =>
            {
                // Clearing first removes the default menu, so only the reload item and, for PDF
                // targets, the back item appear.
                e.Menu.Items.Clear();
                MenuItem reloadItem = new MenuItem("刷新", 102);
                MenuItem backItem = new MenuItem("后退", 100);

                e.Menu.Items.Add(reloadItem);
                if (pdfFlag == 1)
                {
                    e.Menu.Items.Add(backItem);
                }
            };

            webView.BeforeNavigate += (object sender, EO.WebBrowser.BeforeNavigateEventArgs e) =>
            {
                var newUrl = e.NewUrl;
                // The flag follows the latest navigation target. A URL ending in report.pdf sets
                // 1, and the next non-PDF page resets it to 0; the check is case-sensitive, so
                // .PDF leaves 0.
                if (newUrl.EndsWith(".pdf"))
                {
                    pdfFlag = 1;
                }
                else
                {
                    pdfFlag = 0;
                }

                // Matches a navigation to the URL already shown when it sits under that host
                // prefix; both URLs are logged and LargeFileOssUtil.restore is called.
                if (e.NewUrl.Equals(e.OldUrl) && e.NewUrl.Contains("http://schooladmin-mst.school-platform.example/"))
                {
                    /**退回到后退*/
                    LogUtil.LogOut("  BeforeNavigate )  " + e.NewUrl + " " + e.OldUrl);
                    LargeFileOssUtil.restore();

                }

               
            };
            webView.NewWindow += (object sender, EO.WebBrowser.NewWindowEventArgs e) =>
            {
                // This handler opens nothing itself; ShowDialog blocks until the user dismisses
                // the notice.
                MessageWindowOK tipWindowOK = new MessageWindowOK("客户端不支持该操作，请你到web浏览器操作");
                tipWindowOK.ShowDialog();
            };

            if (type == 1)
            {
                // Both download handlers capture directoryName. It starts at defaultDownloadDir,
                // DownloadCompleted replaces it with the folder the last file was saved in, and
                // BeforeDownload falls back to the default if that folder no longer exists. For
                // example, after D:\files\a.txt completes, the next download b.txt is saved as
                // D:\files\b.txt. Each call gets its own variable, so views do not share it.
                var directoryName = defaultDownloadDir;
                webView.BeforeDownload += (object sender, EO.WebBrowser.BeforeDownloadEventArgs e) =>
                {
                    if (!Directory.Exists(directoryName))
                    {
                        directoryName = defaultDownloadDir;
                    }
                    // Only the suggested file name is kept; the folder the engine proposed is
                    // replaced.
                    var fileName = Path.GetFileName(e.FilePath);
                    e.FilePath = directoryName + "\\" + fileName;
                };

                webView.DownloadCompleted += (object sender, EO.WebBrowser.DownloadEventArgs e) =>
                {
                    directoryName = Path.GetDirectoryName(e.Item.FullPath);
                };

               

                webView.LoadFailed += (object sender, EO.WebBrowser.LoadFailedEventArgs e) =>
                {
                };
            }
        }
        /// <summary>
        /// Registered in StaticInit on EO.Base.Runtime.Exception, so runtime-level exceptions are
        /// written to the application log.
        /// </summary>
        private static void your_exception_event_handler(object sender, ExceptionEventArgs e)
        {
            LogUtil.LogOut("your_exception_event_handler  " + e.ErrorException);
        }

        /// <summary>
        /// A lighter version of InitCommonEvent: permissions are granted and the context menu is
        /// emptied with nothing added, so right-click shows no items. No navigation, new-window or
        /// pdfFlag handling is attached. For type 1, downloads follow the same folder rule as
        /// InitCommonEvent.
        /// </summary>
        public static void InitLiveEvent(WebView webView, String defaultDownloadDir = "C://",int type=0)
        {

          
            webView.RequestPermissions += (object sender, EO.WebBrowser.RequestPermissionEventArgs e) =>
            {
                e.Allow();
            };
            webView.BeforeContextMenu += (object sender, EO.WebBrowser.BeforeContextMenuEventArgs e) =>
            {
                e.Menu.Items.Clear();
            };

            if (type == 1)
            {
                var directoryName = defaultDownloadDir;
                webView.BeforeDownload += (object sender, EO.WebBrowser.BeforeDownloadEventArgs e) =>
                {
                    if (!Directory.Exists(directoryName))
                    {
                        directoryName = defaultDownloadDir;
                    }
                    var fileName = Path.GetFileName(e.FilePath);
                    e.FilePath = directoryName + "\\" + fileName;
                };

                webView.DownloadCompleted += (object sender, EO.WebBrowser.DownloadEventArgs e) =>
                {
                    directoryName = Path.GetDirectoryName(e.Item.FullPath);
                };

                webView.LoadFailed += (object sender, EO.WebBrowser.LoadFailedEventArgs e) =>
                {
                };
            }
        }

        /// <summary>
        /// Sets process-wide engine options, and the static constructor runs this before this class
        /// creates any view. It opens remote debugging on port 2290, enables and scans plugins,
        /// adds an extra plugin folder, routes runtime errors to the handler above, and writes the
        /// runtime log to a fixed file.
        /// </summary>
        private static void StaticInit()
        {
            EO.Base.Runtime.EnableEOWP = true;
            EO.WebBrowser.Runtime.RemoteDebugPort = 2290;
            EO.WebBrowser.Runtime.SetDefaultBrowserOptions(new EO.WebEngine.BrowserOptions
            {
                AllowJavaScriptCloseWindow = true,
                EnableWebSecurity = true,
                AllowPlugins = true
            });
            EO.WebBrowser.Runtime.AutoScanCommonPlugins = true;
            EO.Base.Runtime.Exception += new ExceptionEventHandler(your_exception_event_handler);
            EO.WebEngine.Engine.Default.Options.AdditionalPluginsDirs = new string[] { "d:\\chrome" };
            EO.WebEngine.Engine.Default.Options.AutoScanCommonPlugins = true;
            EO.Base.Runtime.LogFileName = "C://eobr.log";
            string curPath = AppDomain.CurrentDomain.BaseDirectory;
            // The DLL path is wrapped in quotes so a base directory containing spaces stays one
            // command-line argument.
            var dll = "\"" + curPath + "\\pepflashplayer32_27_0_0_183.dll\"";
            var cmd = "--ppapi-flash-version=27.0.0.183 --ppapi-flash-path=" + dll;
            // The exact switches are logged before they are handed to the engine.
            LogUtil.LogOut("cmd  " + cmd);
            EO.WebBrowser.Runtime.ExtraCommandLineArgs = cmd;
        }

        static void License()
        {
            // Called first from the static constructor, so the license is registered before any
            // other runtime setting.
            EO.WebBrowser.Runtime.AddLicense("YOUR_EO_LICENSE_KEY");
        }
    }
}
