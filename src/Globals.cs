/*
 * Shares one HwndSource and one MainPage through public static fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;

using WPFSynPage;

class Globals
{
    /// <summary>
    /// Both fields are null until assigned.
    /// </summary>
    public static HwndSource gHwndSource;
    public static MainPage gwcForcePage;
}
