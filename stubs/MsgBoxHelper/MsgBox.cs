// Stand-in for the MsgBoxHelper library, which no registry serves: plain WPF message boxes with only the members the windows call.
using System.Windows;

namespace MsgBoxHelper
{
    public enum MsgBoxResult
    {
        Yes,
        No
    }

    public static class MsgBox
    {
        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowError(string message)
        {
            MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowInformation(string message)
        {
            MessageBox.Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static MsgBoxResult ShowYesNo(string message)
        {
            return MessageBox.Show(message, string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes ? MsgBoxResult.Yes : MsgBoxResult.No;
        }
    }
}
