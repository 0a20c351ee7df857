using System;
using System.IO;
using Microsoft.Win32;
using BLTFileProtector;

namespace FileEncrypt
{
	/// <summary>
	/// The program's settings, kept in the registry: the trial and licence mode, and the
	/// file/folder right-click menu entry.
	/// </summary>
	public class SettingsUtil
	{
		private const string APP_KEY = "SOFTWARE\\Advanced File Vault";
		private const string CONTEXT_MENU_NAME = "Advanced File Vault";
		private const string FILE_SHELL_KEY = "*\\shell\\" + CONTEXT_MENU_NAME;
		private const string FOLDER_SHELL_KEY = "Directory\\shell\\" + CONTEXT_MENU_NAME;

		public static string GetAppModeKey(string name)
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(APP_KEY);
			if (key == null)
			{
				return "";
			}
			string val = (string)key.GetValue(name, "");
			key.Close();
			return val;
		}

		public static void SetAppModeKey(string name, string val)
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey(APP_KEY);
			key.SetValue(name, val);
			key.Close();
		}

		// The whole days from date2 to date1; "d" (days) is the only interval that is used.
		public static long DateDiff(string interval, DateTime date1, DateTime date2)
		{
			return (long)(date1 - date2).TotalDays;
		}

		public static bool IsContextMenuEnabled()
		{
			RegistryKey key = Registry.ClassesRoot.OpenSubKey(FILE_SHELL_KEY);
			if (key == null)
			{
				return false;
			}
			key.Close();
			return true;
		}

		public static void AddToContextMenu()
		{
			string exe = System.Reflection.Assembly.GetExecutingAssembly().Location;
			SetCommand(FILE_SHELL_KEY, "\"" + exe + "\" 1 \"%1\"");
			SetCommand(FOLDER_SHELL_KEY, "\"" + exe + "\" 2 \"%1\"");
		}

		private static void SetCommand(string shellKey, string command)
		{
			RegistryKey key = Registry.ClassesRoot.CreateSubKey(shellKey + "\\command");
			key.SetValue("", command);
			key.Close();
		}

		public static void RemoveContextMenu()
		{
			Registry.ClassesRoot.DeleteSubKeyTree(FILE_SHELL_KEY, false);
			Registry.ClassesRoot.DeleteSubKeyTree(FOLDER_SHELL_KEY, false);
		}

		// Forgets the Administrator: the key that Administrator.SetAdminInfo writes and the
		// password file, so that the next start asks for a new password.
		public static void RemoveAdminInfo()
		{
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Microsoft\\TS6A", false);
			string exeFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string passwordFile = new Administrator(new DirectoryInfo(exeFolder)).GetPersistenceFileName();
			if (File.Exists(passwordFile))
			{
				File.SetAttributes(passwordFile, FileAttributes.Normal);
				File.Delete(passwordFile);
			}
		}
	}
}
