using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using System.ServiceProcess;  //引用命名空间


//##用于定制OEM系统，配合桌面管理和ＯＥＭ部署工具组件

namespace MyOEM
{
    class Program
    {

        /// <summary>
        /// 获取资源
        /// </summary>
        public static System.Resources.ResourceManager LocRM = new System.Resources.ResourceManager("MyOEM.languages.zh-CN", typeof(Program).Assembly);

        /// <summary>
        /// 新建桌面ＩＥ的二个主页集合
        /// </summary>
        public static List<string> IEBROWSER_SECOND_HOMEPAGE = new List<string>();


        [STAThread]
        static void Main(string[] args)
        {
            // With no arguments the tool prints nothing and does nothing.
            if (args.Length < 1) { return; }
            System.Console.WriteLine("Custom OEM Image Tool");
            System.Console.WriteLine("Copyright (C) 20392006 All rights Reserved.\r\n");

            if (args.Length == 1)
            {
                // With a single /pic or /run: argument the console window is hidden and only that
                // action runs, so no registry step and no RunMainThreadCode follow.
                if (args[0].ToLower().Equals("/pic") || args[0].ToLower().StartsWith("/run:"))
                {
                    System.Console.Title = Utils.AppName();
                    IntPtr hWnd = Utils.FindWindow("ConsoleWindowClass", "Ke");
                    if (hWnd != IntPtr.Zero)
                    { Utils.ShowWindow(hWnd, 0); }//隐藏主窗体      
                    Thread.Sleep(1000);
                    if (args[0].ToLower().Equals("/pic"))
                    { Cmd.ScreenShot(args[0]); return; }
                    if (args[0].ToLower().StartsWith("/run:"))
                    { Cmd.RunExternalExe(args[0]); }
                    return;
                }
            }

            // Arguments are handled one at a time in command-line order, and each handler sees the
            // argument as typed, while matching uses the lower-cased copy.
            int count = args.Count();
            string myItem = string.Empty;
            foreach (string item in args)
            {
                myItem = item.ToLower();
                ///自定义OEM作者
                if (myItem.StartsWith("/me:"))
                {
                    Cmd.OSAuthor(item);
                    Utils.SetSysPath();
                    continue;
                }
                //自定义命令语法
                if (myItem.Equals("/ke") || myItem.Equals("/0514")) { CommandUsage_zh(item); continue; }
                //OEM定制预装ＯＳ相关信息
                if (myItem.StartsWith("/i:") || myItem.StartsWith("/csup:")) { Cmd.CreateOSInfo(item); continue; }
                if (myItem.Equals("/ru")) { Utils.IS_REPLACE_UNATTEND++; continue; }
                // The whole argument array is passed on, so the service handler reads its own
                // options; the remaining arguments are still visited by this loop afterwards.
                if (myItem.StartsWith("/service:") || myItem.StartsWith("/s:")) { Cmd.ManagementWindowsService(args); continue; }
                if (myItem.Equals("-s")) { RunMyOEMService("-s"); continue; }


                ///不需要任何参数命令
                Utils.IS_UPDATE_REGISTRY++;
                // Any argument not caught above is offered to both dispatchers in turn; an unknown
                // argument matches neither and is ignored without an error.
                CommandNoOption(myItem, item);

                ///需要单个或多个参数命令
                CommandWithOption(myItem, item, count);

            }
            // Runs after all arguments, so the collected start pages and the /ru flag take effect
            // regardless of their position on the command line.
            RunMainThreadCode();

        }

        /// <summary>
        /// 按顺序运行负责检测应用程序是否配置完成必须运行的线程代码
        /// </summary>
        private static void RunMainThreadCode()
        {
            try
            {
                // Secondary start pages are collected by earlier arguments and written once here,
                // after every argument has been handled; an empty list writes nothing.
                if (IEBROWSER_SECOND_HOMEPAGE.Count > 0)
                {
                    //当前用户
                    string KEY_HOME_AND_PATH = "SOFTWARE\\\\Microsoft\\\\Internet Explorer\\\\Main";
                    //计算机用户
                    string L_KEY_RUNONCE_PATH = "SOFTWARE\\\\Microsoft\\\\Windows\\\\CurrentVersion\\\\RunOnce";
                    // The same list goes to the current user's start pages and to the machine-wide
                    // default secondary page.
                    RegistryControl.SetRegistryMString(Registry.CurrentUser, KEY_HOME_AND_PATH, "Secondary Start Pages", IEBROWSER_SECOND_HOMEPAGE.ToArray());
                    RegistryControl.SetRegistryMString(Registry.LocalMachine, KEY_HOME_AND_PATH, "Default_Secondary_Page_URL", IEBROWSER_SECOND_HOMEPAGE.ToArray());
                    Thread.Sleep(500);
                    //try again
                    if (!RegistryControl.IsExistRegistryKey(Registry.CurrentUser, KEY_HOME_AND_PATH, "Secondary Start Pages"))
                    {
                        // If the value is still absent after a short wait, the write is tried once
                        // more.
                        RegistryControl.SetRegistryMString(Registry.CurrentUser, KEY_HOME_AND_PATH, "Secondary Start Pages", IEBROWSER_SECOND_HOMEPAGE.ToArray());
                    }
                    Thread.Sleep(500);
                    //self created
                    if (!RegistryControl.IsExistRegistryKey(Registry.CurrentUser, KEY_HOME_AND_PATH, "Secondary Start Pages"))
                    {
                        // Last resort: a reg add command is queued under RunOnce, so the value is
                        // written at the next logon instead of now.
                        string items = string.Empty;
                        string cmdPath = "cmd.exe /c reg add \"HKCU\\SOFTWARE\\Microsoft\\Internet Explorer\\Main\" /v \"Secondary Start Pages\" /t REG_MULTI_SZ /d ";
                        for (int i = 0; i < IEBROWSER_SECOND_HOMEPAGE.Count; i++)
                        {
                            // Empty entries are skipped and double quotes stripped, since each
                            // page is placed inside one quoted /d argument with a literal \0 after
                            // it. For pages "a" and "b" the data becomes "a\0b\0".
                            if (IEBROWSER_SECOND_HOMEPAGE[i].Length > 0)
                            { items += IEBROWSER_SECOND_HOMEPAGE[i].Replace("\"", "") + "\\0"; }
                        }
                        RegistryControl.SetRegistryString(Registry.LocalMachine, L_KEY_RUNONCE_PATH, "Secondary_Start_Pages", cmdPath + "\"" + items + "\"" + " /f");
                    }
                }


                // The answer file is replaced only in audit mode and only if /ru was given; a
                // repeated /ru changes nothing beyond the printed count.
                if (Utils.IsAuditMode() && Utils.IS_REPLACE_UNATTEND > 0)
                {
                    System.Console.WriteLine(Utils.IS_REPLACE_UNATTEND);
                    Thread.Sleep(500);
                    string source = "C:\\Recovery\\OEM\\Backup\\Unattend.xml";
                    string target = "C:\\Windows\\Panther\\Unattend.xml";
                    // With no backup answer file present, the existing Panther answer file is left
                    // as it is.
                    if (File.Exists(source))
                    {
                        try
                        {
                            // File.Copy without overwrite throws if the target exists, so the
                            // target is deleted first and checked again after a pause.
                            if (File.Exists(target))
                            {
                                File.Delete(target);
                            }
                            Thread.Sleep(500);
                            if (File.Exists(target))
                            {
                                File.Delete(target);
                            }
                            File.Copy(source, target);
                            Thread.Sleep(100);
                            // The copy is repeated once if the target is still missing after a
                            // short wait.
                            if (!File.Exists(target))
                            {
                                File.Copy(source, target);
                            }
                        }
                        catch (Exception ex1)
                        {
                            ShowConsoleInfo("ReplaceUnattend", ex1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.ShowConsoleInfo("RunMainThreadCode", ex);
            }
        }

        private static void CommandNoOption(string myItem, string item)
        {
            //系统自身完整性检测　因对OEM操作系统的判定标准有很大的不同，对OEM版的应答文件以及注册表有
            //需要持续修改的地方，所以要在部署系统时做相应的修改工作。检测完成会生成当前操作系统ＩＤ以便统计，＊＊先运行＊＊
            if (myItem.Equals("/sc")) { MyCheckUtil.Selfcheck(); return; }
            //屏蔽微软在线拼写检查功能措施
            if (myItem.Equals("/mss")) { Cmd.ConfigMSSignature(); return; }
            ////关闭最近打开文件功能
            if (myItem.Equals("/cro")) { Cmd.CloseRecentOpen(); return; }
            if (myItem.Equals("/ci")) { Cmd.ClickItemOption(); return; }
            //系统信息获取
            if (myItem.Equals("/pic")) { Cmd.ScreenShot(item); return; }
            ////系统信息获取2
            if (myItem.Equals("/cpic")) { Cmd.ScreenShot(item); return; }
        }

        /// <summary>
        /// Only the first matching prefix handles the argument, so a prefix that starts another one
        /// must stay below it in this list.
        /// </summary>
        private static void CommandWithOption(string myItem, string item, int num)
        {
            //桌面ＩＣＯＮ显示与隐藏
            if (myItem.StartsWith("/d:")) { Cmd.ShowDesktopIcon(item); return; }

            ///文件夹属性
            if (myItem.Equals("/att") || myItem.StartsWith("/att:")) { Cmd.AttribFolders(item); return; }

            //设置自动转动锁定屏幕
            if (myItem.Equals("/rl") || myItem.StartsWith("/rl:")) { Cmd.AutoRotationLock(item); return; }

            //导入注册表文件
            if (myItem.Equals("/irf") || myItem.StartsWith("/irf:")) { Cmd.ImportRegFile(item); return; }
            if (myItem.Equals("/isl") || myItem.StartsWith("/isl:")) { Cmd.ImportStartlayouts(item); return; }

            ///修改新安装系统首次登录界面图片
            if (myItem.StartsWith("/m:")) { Cmd.SignInMode(item); return; }

            //WIN使用习惯设置
            if (myItem.StartsWith("/ss:") || myItem.Equals("/t") || myItem.StartsWith("/t:") || myItem.StartsWith("/sd:") || myItem.StartsWith("/sp:")) { Cmd.WinSetting(item); return; }
            //设置本机声卡默认音量值
            if (myItem.StartsWith("/v:")) { Cmd.SetDefaultVolume(item); return; }
            if (myItem.StartsWith("/wdm:")) { Cmd.SSTAudioDeviceEffects(item); return; }

            //电源选项　修改模式设置
            if (myItem.StartsWith("/pcfg:")) { Cmd.ConfigPowercfg(item); return; }

            //显示器调节
            if (myItem.StartsWith("/z:")) { Cmd.DisplayZoom(item); return; }

            ///默认显示方向
            if (myItem.StartsWith("/ddo:")) { Cmd.DefaultDisplayOrientation(item); return; }



            //IE浏览器主页
            if (myItem.StartsWith("/ieh:") || myItem.StartsWith("/ies") || myItem.StartsWith("/ief")) { Cmd.IEBrowser(item); return; }

            //Edge浏览器主页
            if (myItem.StartsWith("/edge:")) { Cmd.EdgeBrowser(item); return; }


            //网络设备
            if (myItem.StartsWith("/nw:")) { Cmd.NetWorkDevice(item); return; }



            //更新OEM信息提供商名称
            if (myItem.StartsWith("/n:")) { Cmd.OemStoreName(item); return; }

            ///异常Device ID 容错
            if (myItem.StartsWith("/cod:")) { Cmd.ModifyDriverConfigFile(item); return; }


            ///自动隐藏任务栏图标
            if (myItem.StartsWith("/tb:")) { Cmd.ShowTaskBarIcons(item); return; }


            ///Windows防火墙
            if (myItem.Equals("/fw") || myItem.StartsWith("/fw:")) { Cmd.WinFirewall(item); return; }



            ///更改ＵＡＣ
            if ((myItem.Equals("/uac") || myItem.StartsWith("/uac:"))) { Cmd.UACControl(item); return; }

            ///视觉效果
            if (myItem.StartsWith("/ve:")) { Cmd.VisualEffects(item); return; }


            ///休眠状态
            if (myItem.StartsWith("/hs:")) { Cmd.HibernateState(item); return; }


            ///修改本机名称
            if (myItem.StartsWith("/mn:")) { Cmd.ModifyComputerName(item); return; }
            ///显示或隐藏电源按钮项目菜单
            if (myItem.StartsWith("/spb:")) { Cmd.ShowPowerButtonItem(item); return; }

            ///配置Office环境的语言
            if (myItem.StartsWith("/office:")) { Cmd.OfficeLayoutModification(item); return; }

            ///完成部署后相关的设置
            if (myItem.StartsWith("/audit:")) { Cmd.UpdateForAudit(item); return; }

            ///WindowsFeatures相关的控制
            if (myItem.StartsWith("/mwf:")) { Cmd.ManagementWindowsFeatures(item); return; }



            ///禁止Windows的驱动更新和ＯＥＭ驱动包的自动安装
            if (myItem.StartsWith("/pdu:")) { Cmd.PreventDriversUpdate(item); return; }


            ///运行带ＵＷＰ的ＥＸＥ程序
            if (myItem.Equals("/runma") || myItem.StartsWith("/runma:")) { Cmd.OpenMetroApps(item); return; }


            ///用户账户的设置
            if (myItem.StartsWith("/user:")) { Cmd.UserAccountPasswordExpires(item); return; }



            ///Windows Update相关的设置
            if (myItem.StartsWith("/wu:")) { Cmd.WindowsUpdate(item); return; }

            ///操作系统／应用程序相关的操作集合
            if (myItem.StartsWith("/ics:")) { Cmd.OperationSysApp(item); return; }


            ///核心显卡服务的替换操作
            if (myItem.StartsWith("/gfx:")) { Cmd.GFXDriverPatch(item); return; }
        }

        /// <summary>
        /// 打印帮助命令语法
        /// </summary>
        /// <param name="flag"></param>
        private static void CommandUsage_zh(string flag)
        {
            // The help text comes from the zh-CN resource set whatever the system language is.
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine(LocRM.GetString("usage"));
            Console.WriteLine(Utils.AppName() + " " + LocRM.GetString("command"));
            Console.WriteLine(Utils.AppName() + " " + LocRM.GetString("command_args") + "\r\n");
            Console.ForegroundColor = ConsoleColor.White;
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine(Utils.AppName() + " " + LocRM.GetString("command"));
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine(LocRM.GetString("command_no_options") + "\r\n");
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine(Utils.AppName() + " " + LocRM.GetString("command_args"));
            Console.ForegroundColor = ConsoleColor.White;
            // "/0514" prints a different option list from "/ke"; otherwise both print the same
            // help.
            if (flag.Equals("/0514")) { Console.WriteLine(LocRM.GetString("command_with_options_0514") + "\r\n"); }
            else { Console.WriteLine(LocRM.GetString("command_with_options") + "\r\n"); }
            Console.WriteLine("\r\n=====END=====");
        }




        /// <summary>
        /// 在Console窗体显示错误文本
        /// </summary>
        /// <param name="functionName"></param>
        /// <param name="ex"></param>
        /// <param name="errorStr"></param>
        public static void ShowConsoleInfo(string functionName, Exception ex, string errorStr = null)
        {
            Console.WriteLine(" ");
            Console.ForegroundColor = ConsoleColor.Red;
            // Without errorStr the message is shown on the console only; with it the text is also
            // appended to MyOEMError.log in the current directory.
            if (string.IsNullOrEmpty(errorStr))
            {
                Console.WriteLine(functionName + " >>> " + ex.Message);
                // The pause leaves the red message readable before the tool moves on or exits.
                Thread.Sleep(3000);
            }
            else
            {
                // The log path depends on the current working directory, not on where the
                // executable lives.
                string logerrorPath = Environment.CurrentDirectory + "\\MyOEMError.log";

                ///尝试异常的方法输出到文件中
                Console.WriteLine(errorStr);
                try
                {
                    if (File.Exists(logerrorPath))
                    { using (StreamWriter appender = File.AppendText(logerrorPath)) { appender.WriteLine(functionName + " >>> " + errorStr); } }
                    else { StreamWriter writer = new StreamWriter(logerrorPath); writer.WriteLine(functionName + " >>> " + errorStr); writer.Flush(); writer.Close(); }
                }
                catch { }
                Thread.Sleep(2000);
            }
            Console.ForegroundColor = ConsoleColor.White;
        }

        /// <summary>
        /// 服务方式启动自身
        /// </summary>
        /// <param name="arg"></param>
        public static void RunMyOEMService(string arg)
        {
            // The service is installed and started on a separate thread; Main does not wait for
            // it.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    // The service command line is this executable's path plus the argument, so the
                    // service starts the tool again with "-s".
                    string fileName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName + " " + arg;
                    // It is installed only if missing and started only if not already running, so
                    // repeated runs are harmless.
                    if (!ServiceControl.IsExistService("MyOEM"))
                    { ServiceControl.InstallService(fileName, "MyOEM", "AUTO"); Thread.Sleep(2000); }
                    if (ServiceControl.IsExistService("MyOEM") && !ServiceControl.IsServiceRunning("MyOEM"))
                    { ServiceControl.OperationService("MyOEM", "AUTO", "START"); }


                }
                catch (IOException ex)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine(ex.Message);
                    Thread.Sleep(1000);
                    Console.ForegroundColor = ConsoleColor.White;
                }
            }));
            thread.Start();
        }
    }
}
