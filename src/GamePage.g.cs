// What the Silverlight build generates from GamePage.xaml.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace dropping
{
    public partial class GamePage : PhoneApplicationPage
    {
        internal Grid buttonRow;
        internal Grid buttonGrid;
        internal Grid volumeGrid;
        internal Grid frequencyGrid;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/dropping;component/GamePage.xaml", UriKind.Relative));
            buttonRow = (Grid)FindName("buttonRow");
            buttonGrid = (Grid)FindName("buttonGrid");
            volumeGrid = (Grid)FindName("volumeGrid");
            frequencyGrid = (Grid)FindName("frequencyGrid");
        }
    }
}
