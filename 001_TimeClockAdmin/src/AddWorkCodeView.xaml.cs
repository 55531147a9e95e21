using System.Globalization;

namespace TimeClockAdmin
{
    /// <summary>
    /// Логика взаимодействия для AddWorkCodeView.xaml
    /// </summary>
    public partial class AddWorkCodeView
    {
        public AddWorkCodeView()
        {
            InitializeComponent();

            //отключаем разделитель групп разрядов для nupWorkCodeId, т.к. по умолчанию он является пробелом
            nupWorkCodeId.NumberFormatInfo = new NumberFormatInfo();
            // Cleared after assignment, so an ID like 12345 is not split into digit groups.
            nupWorkCodeId.NumberFormatInfo.NumberGroupSeparator = "";
        }
    }
}
