// What the Silverlight build generates from App.xaml.
using System;
using System.Windows;

namespace dropping
{
    public partial class App : Application
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            LoadComponent(this, new Uri("/dropping;component/App.xaml", UriKind.Relative));
        }
    }
}
