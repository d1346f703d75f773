/*
 * Runs as an installer that the install runtime finds through the RunInstaller attribute and uses
 * to hook the install and uninstall steps. After install, it reads the Path value under the
 * "StudyYouJiao" key in HKEY_CLASSES_ROOT, appends a batch file name and starts that file. After
 * uninstall, it reads the same value and deletes that directory through DeleteFolder. If the key
 * is missing, both handlers do nothing.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace InstallComponent
{
	/// <summary>
	/// 控件安装卸载类
	/// </summary>
	[RunInstaller(true)]
	public class MyInstaller : System.Configuration.Install.Installer
	{
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		private System.ComponentModel.IContainer components = null;  

		public MyInstaller()
		{
			InitializeComponent();

			// The handlers run only after the runtime has finished each phase, so the files and
			// registry key written by the install are already in place.
			AfterInstall += new InstallEventHandler(after);
			AfterUninstall += new InstallEventHandler(afterun);
		}

        /// <summary>
        /// 注册OCX控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void after(object sender, InstallEventArgs e)
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("StudyYouJiao", true);
            if (key != null)
            {
                string str = key.GetValue("Path").ToString();
                key.Close();
                // No separator is added, so Path must end in a backslash: "C:\App\" gives
                // "C:\App\控件注册.bat".
                str += "控件注册.bat";
                Process.Start(str);
            }
       }

        protected void afterun(object sender, InstallEventArgs e)
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("StudyYouJiao", true);
            if (key != null)
            {
                string str = key.GetValue("Path").ToString();
                key.Close();
                // The whole directory named by Path is removed, not just the files this install
                // wrote.
                DeleteFolder(str);
            }
        }

        /// <summary>
        /// 删除目录下的所有文件和目录
        /// </summary>
        /// <param name="dir"></param>
        protected void DeleteFolder(string dir)
        {
            if (Directory.Exists(dir)) //如果存在这个文件夹删除之 
            {
                string[] files = Directory.GetFileSystemEntries(dir);
                foreach (string file in files)
                {
                    // Any entry that is not a file is treated as a subdirectory and cleared
                    // recursively. A file that cannot be deleted is skipped silently.
                    if (System.IO.File.Exists(file))
                    {
                        //直接删除其中的文件 
                        try
                        {
                            System.IO.File.Delete(file);
                        }
                        catch (Exception ex)
                        { }
                    }                        
                    else
                        DeleteFolder(file);
                }
                try
                {
                    // The recursive delete removes anything the loop left behind, and any failure
                    // here is also ignored, so this step never makes the uninstall fail.
                    Directory.Delete(dir, true);
                }
                catch (Exception ex)
                { }
            }
        }
    }
}
