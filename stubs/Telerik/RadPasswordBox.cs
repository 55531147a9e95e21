// Stand-in for Telerik UI for WPF's RadPasswordBox: hosts a WPF PasswordBox (which is sealed) and
// passes on its Password and PasswordChanged.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadPasswordBox : ContentControl
    {
        public static readonly RoutedEvent PasswordChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(PasswordChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadPasswordBox));

        private readonly PasswordBox _PasswordBox = new PasswordBox();

        public RadPasswordBox()
        {
            Content = _PasswordBox;
            _PasswordBox.PasswordChanged += (s, e) => RaiseEvent(new RoutedEventArgs(PasswordChangedEvent, this));
        }

        public string Password
        {
            get => _PasswordBox.Password;
            set => _PasswordBox.Password = value;
        }

        public event RoutedEventHandler PasswordChanged
        {
            add => AddHandler(PasswordChangedEvent, value);
            remove => RemoveHandler(PasswordChangedEvent, value);
        }
    }
}
