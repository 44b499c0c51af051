/*
 * Handlers for the shared window template: the close button closes, and the title bar drags,
 * whichever window contains the clicked element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Client.Theme
{
    public partial class MyTheme : ResourceDictionary
    {
        public void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow((DependencyObject)sender);
            window.Close();
        }

        private void titleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window window = Window.GetWindow((DependencyObject)sender);
            window.DragMove();
        }
    }
}
