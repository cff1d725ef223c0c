/*
 * Hands every locator instance the same static ConnectionViewModel, created when the first locator
 * is constructed.
 */
using System.Windows;

namespace Garnovo.IwbNetworkChecker.ViewModel
{
	class ViewModelLocator
	{
		private static ConnectionViewModel _vm;

		public ConnectionViewModel ViewModel
		{
			get
			{
				return _vm;
			}
		}

		public ViewModelLocator()
		{
			if( _vm == null) { _vm = new ConnectionViewModel(); }
		}

		static ViewModelLocator() { }
	}
}
