/*
 * Runs the uninstall in two launches that share UpdateModel's exeDel flag. On a plain launch
 * InitUninstall copies the executable to a temp folder, closes the window and starts that copy
 * with "ExeDel" and the install folder, so the deleting process isn't running from the folder it
 * deletes. In ExeDel mode StartUninstall shows the process view, and a background task removes the
 * desktop shortcut, the Start-menu folder and the install folder, then shows the complete view.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using System.IO;

using IWshRuntimeLibrary;


namespace UnInstaller
{
    [Export]
    public class UpdateService
    {

        [Import]
        UpdateModel updateModel;

        static Action ChangeInitView;
        
        public void InitUninstall()
        {
            // Any value other than "ExeDel" counts as the first launch, including null from a
            // launch without arguments; the comparison is ordinal and case-sensitive.
            if (updateModel.exeDel != "ExeDel")
            {
               
                // The copy gets a folder of its own in the temp folder, which MEFContainer scans.
                var tempExePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "OnlineSchoolUnInstaller", "OnlineSchoolUnInstaller.exe"); //获取临时目录
                // TrimEnd drops the trailing backslash of BaseDirectory. If left in, it would sit
                // before the closing quote added below and, under Windows argument parsing, escape
                // that quote.
                var exeDir = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');    // 取得应用程序所在目录，即安装目录
                var exePath = exeDir + "\\OnlineSchoolUnInstaller.exe";    //可执行文件的路径
                System.Console.WriteLine(tempExePath);
                var overwrite = true;
                Directory.CreateDirectory(Path.GetDirectoryName(tempExePath));
                // The overwrite flag replaces a copy left by an earlier run. The new process runs
                // from the temp file, so the installed exe is not the running image.
                System.IO.File.Copy(exePath, tempExePath, overwrite); // 覆盖已有文件

                string directory = "\"" + exeDir + "\"";    //文件的路径
                // For example, with exeDir C:\App the arguments are ExeDel "C:\App", which App
                // reads back as args[0] = ExeDel and args[1] = C:\App.
                var arguments = string.Format("{0} {1}", "ExeDel", directory);   //调用删除exe方法的参数 ，多个参数以空格分开

                ProcessStartInfo info = new ProcessStartInfo(tempExePath, arguments); //创建一个启动程序的信息示例 ，第一个参数表示程序的路径地址 ，第二个参数表示启动程序的参数
                // The copy's own folder becomes the new process's current directory, so it holds no
                // handle inside the install folder.
                info.WorkingDirectory = Directory.GetParent(tempExePath).FullName;  //修改当前应用程序的目录为上一级的目录  

                // Window_Loaded calls this on the UI thread, so Invoke runs the close at once, and
                // the copy is started only after the window has closed.
                Application.Current.Dispatcher.Invoke(
                    new Action(
                     () =>
                     {
                         Application.Current.MainWindow.Close();
                     }
                            )
                     , null);      //外部线程无法操作主线程 调用控件关闭的方法

                Process.Start(info);  // 按照以上信息执行删除exe的方法
            }
        }

        public void StartUninstall() {
            // Only the ExeDel copy deletes anything; on the first launch the start button has no
            // effect.
            if (updateModel.exeDel == "ExeDel")
            {
                updateModel.ProcessVisibility = Visibility.Visible;
                string path = updateModel.installPath;

                // Calling new Task and then Start runs the deletions on the default scheduler (the
                // thread pool), which keeps the window responsive; nothing awaits the task.
                Task task = new Task(
                 () =>
                 {
                     WshShell shell = new WshShell();
                     var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                     var lnkName = "名师堂讲堂";
                     var deskFileName = Path.Combine(desktopPath, string.Format("{0}.lnk", lnkName));
                     if (System.IO.File.Exists(deskFileName))
                     {
                         System.IO.File.Delete(deskFileName);
                     }
                     var programPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                     //程序启动目录路径
                     var progname = "名师堂讲堂";
                     var startPath = Path.Combine(programPath, progname);
                     if (Directory.Exists(startPath))
                     {
                         // The recursive delete also removes subfolders. Failures are swallowed so
                         // the install folder is still deleted and the complete view still appears.
                         try
                         {
                             //删除开始菜单中的文件
                             string[] files = Directory.GetFiles(startPath);
                             for (int i = 0; i < files.Length; i++)
                             {
                                 System.IO.File.Delete(files[i]);
                             }
                             Directory.Delete(startPath, true);
                         }
                         catch (Exception ex)
                         {

                         }
                     }


                     //删除安装目录中的文件
                     if (Directory.Exists(path))
                     {
                         string[] files = Directory.GetFiles(path);
                         // Each top-level file is deleted in its own try, so a file that can't be
                         // removed doesn't stop the rest; subfolders are left to the recursive
                         // delete below.
                         for (int i = 0; i < files.Length; i++)
                         {
                             try
                             {
                                 System.IO.File.Delete(files[i]);
                             }
                             catch (Exception ex)
                             {

                             }
                         }

                         //删除安装目录
                         try
                         {
                             var parentPath = Directory.GetParent(path).FullName;
                             // A recursive delete removes the remaining files and subfolders. If
                             // something is still locked, the exception is swallowed and part of
                             // the folder may remain.
                             if (Directory.Exists(path))
                             {
                                 Directory.Delete(path, true);
                             }
                         }
                         catch (Exception ex)
                         {
                             var parentPath = Directory.GetParent(path).FullName;
                         }


                     }

                     // This line is reached whether or not the deletions inside the try blocks
                     // succeeded, so the complete view doesn't prove that everything was removed.
                     updateModel.CompleteVisibility = Visibility.Visible;
                 }
                    );
                    task.Start();
            }

        }

        //下载文件
        public void DownloadFile(string urlAddress, string location)
        {

        }

        public void CancelDownload()
        {

        }

    }
}
