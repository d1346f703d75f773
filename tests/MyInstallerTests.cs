/*
 * Exercises MyInstaller.dll end to end. Each test makes a temporary folder, and SetPath stores
 * that folder under the StudyYouJiao key. InstallUtil then runs installutil.exe through Run, and
 * the test checks the folder on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace InstallComponent.Tests
{
	/// <summary>
	/// Runs MyInstaller.dll in its host, Mono's installutil.exe; the tests share the registry key, so they stay in one class.
	/// </summary>
	public class MyInstallerTests
	{
		static string NewFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			return dir;
		}

		static void SetPath(string dir)
		{
			// The stored path gets a trailing "/", so it ends in a separator.
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey("StudyYouJiao"))
				key.SetValue("Path", dir + "/");
		}

		static void Run(string file, string args, string workingDirectory = null)
		{
			// An empty working directory makes the child inherit the current one.
			var info = new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = workingDirectory ?? "" };
			// Blocks until exit; the exit code is not checked.
			using (Process process = Process.Start(info))
				process.WaitForExit();
		}

		static void InstallUtil(string option)
		{
			// installutil.exe is looked up beside the runtime's core library assembly.
			string exe = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "installutil.exe");
			// Running from the test base directory lets installutil find MyInstaller.dll by its
			// bare name.
			Run(exe, option + " MyInstaller.dll", AppDomain.CurrentDomain.BaseDirectory);
		}

		[Fact]
		public void InstallStartsTheRegistrationBatch()
		{
			string dir = NewFolder();
			string batch = Path.Combine(dir, "控件注册.bat");
			// The script touches marker next to itself, making its run detectable.
			File.WriteAllText(batch, "#!/bin/sh\ntouch \"$(dirname \"$0\")/marker\"\n");
			Run("chmod", "+x " + batch);
			SetPath(dir);

			InstallUtil("");

			string marker = Path.Combine(dir, "marker");
			// Polls 50 times at 100 ms, about five seconds, in case the script is still running
			// after installutil returns.
			for (int i = 0; i < 50 && !File.Exists(marker); i++)
				Thread.Sleep(100);
			Assert.True(File.Exists(marker));
		}

		[Fact]
		public void UninstallDeletesTheFolder()
		{
			string dir = NewFolder();
			File.WriteAllText(Path.Combine(dir, "a.ocx"), "");
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "sub", "b.ocx"), "");
			SetPath(dir);

			InstallUtil("/u");

			Assert.False(Directory.Exists(dir));
		}

		[Fact]
		public void UninstallWithoutTheKeyLeavesTheFolder()
		{
			string dir = NewFolder();
			// Passing false means no error if the key is already absent.
			Registry.ClassesRoot.DeleteSubKey("StudyYouJiao", false);

			InstallUtil("/u");

			Assert.True(Directory.Exists(dir));
		}
	}
}
