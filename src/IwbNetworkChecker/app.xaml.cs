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
			_mutex = new Mutex(false, "8BF6C479-20EE-448C-BEA4-38ABBE1F1A81");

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
