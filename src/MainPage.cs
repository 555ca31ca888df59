using System.Windows.Controls;

namespace WPFSynPage
{
	// The page that the start hosts in Globals.gHwndSource.
	internal class MainPage : Page
	{
	}
}
