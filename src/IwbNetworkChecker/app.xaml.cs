/*
 * Sends trace output to a log file in the TEMP folder, then takes a named mutex so a second
 * running instance shows an error and shuts down; OnExit releases the mutex only when startup kept
 * it.
 */
using System.Diagnostics;
using System.Windows;

using System.Threading;
using Garnovo.IwbNetworkChecker.Properties;


namespace Garnovo.IwbNetworkChecker
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App:Application
	{
		//Mutexを保持
		private static Mutex _mutex;

		static App() { }

		// Application

		private void OnStartup(object sender, StartupEventArgs e)
		{
			// ログ出力先（レポート保存時に読み込む）
			var listener = new ThreadSafeTextWriterTraceListner(System.Environment.GetEnvironmentVariable("TEMP") + @"\iwb_networkchecker.log");
			listener.Attributes["Encoding"] = "UTF-8";
			Trace.Listeners.Add(listener);
			Trace.AutoFlush = true;

			_mutex = new Mutex(false, "8BF6C479-20EE-448C-BEA4-38ABBE1F1A81");

			// A zero timeout fails at once if another process holds the mutex; nulling the field
			// makes OnExit skip ReleaseMutex on a mutex this process never owned.
			if (_mutex.WaitOne(0, false) == false) { 
				MessageBox.Show(StringTable.STR_MSG_NT_026, StringTable.STR_ERR_00_001, MessageBoxButton.OK, MessageBoxImage.Error);
				_mutex.Close();
				_mutex = null;
				Shutdown();
			}
		}

		private void OnExit(object sender, ExitEventArgs e)
		{
			if (_mutex != null) {
				_mutex.ReleaseMutex();
				_mutex.Close();
			}
		}

	}
}
