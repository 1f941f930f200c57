/*
 * Serves as the add or edit dialog for a user account; the mode is fixed by the constructor flag
 * and decides which panels show and which checks run on OK. The caller fills and reads the
 * dialog's named controls directly and treats a true ShowDialog result as confirmation. Input
 * handlers keep the box wired to them digits-only, and in add mode btnOk_Click rejects an invalid
 * name or password, or a name already stored, before it sets DialogResult.
 */
using Qualero.LineGene.DataAccessors;
using Qualero.LineGene.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Qualero.LineGene.View.UI.Windows
{
    /// <summary>
    /// UserUpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserUpdateWindow : Window
    {
        private bool IsAddMode;
        public UserUpdateWindow(bool isAddMode)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            IsAddMode = isAddMode;
            // Layout has to be set after InitializeComponent, because the named controls do not
            // exist before it runs.
            ShowControl();
        }

        private void ShowControl()
        {
            if(IsAddMode==true)
            {
                Title = I18nHelper.GetMessage("UserUpdateWindow.AddUser");
                // Add mode hides the disabled and unlock panels, since a new account starts
                // enabled and unlocked.
                StkDisabledAccount.Visibility = Visibility.Hidden;
                lbDisabledAccount.Visibility = Visibility.Hidden;
                StkUnlockUser.Visibility = Visibility.Hidden;
                lbUnlockUser.Visibility = Visibility.Hidden;
            }
            else
            {
                StkDisabledAccount.Visibility = Visibility.Visible;
                lbDisabledAccount.Visibility = Visibility.Visible;
                Title = I18nHelper.GetMessage("UserUpdateWindow.UpdateUser");
                // Edit mode hides the password and confirm boxes and moves the buttons up by 200
                // to close the gap; the caller may move them back to -100 for a locked user.
                txtPassword.Visibility = Visibility.Hidden;
                txtConfirmPassword.Visibility = Visibility.Hidden;
                lbPassword.Visibility = Visibility.Hidden;
                lbConfirmPassword.Visibility = Visibility.Hidden;
                lbUnlockUser.Visibility = Visibility.Hidden;
                btnOK.Margin = new Thickness(0, -200, 0, 0);
                btnCancel.Margin = new Thickness(20, -200, 0, 0);
            }
        }


        /// <summary>
        /// 判断是否是数字
        /// </summary>
        public static bool IsNumeric(string text)
        {
            // Returns false for null or empty text. Char.IsDigit accepts any Unicode decimal
            // digit, so it is not limited to 0 to 9.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            foreach (char chr in text)
            {
                if (!Char.IsDigit(chr))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 限定只能粘贴数字
        /// </summary>
        private void txtID_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // A paste is cancelled unless it holds string data made only of digits.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                if (!IsNumeric((String)e.DataObject.GetData(typeof(String))))
                    e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }
        /// <summary>
        /// 禁用空格
        /// </summary>
        private void txtID_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked on the key press itself, so a space can never reach the box.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// 限定只能输入数字
        /// </summary>
        private void txtID_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed chunk of text must be all digits, or it is marked handled and never
            // reaches the box.
            if (!IsNumeric(e.Text))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }
        public void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Leading and trailing spaces are refused outright, not trimmed, and a name of only
            // spaces is refused as empty.
            if(txtUserName.Text.StartsWith(" ") || txtUserName.Text.EndsWith(" "))
            {
                MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.UserNameCannotStartOrEndWithSpace"));
                return;
            }
            if(txtUserName.Text.Trim()== string.Empty)
            {
                MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.NoEmpUser"));
                return;
            }
            
            if(IsAddMode==true)
            {
                // The password checks run only in add mode, since in edit mode the password boxes
                // are hidden.
                if(txtPassword.Password.Contains(" "))
                {
                    MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.PasswordCannotContainsSpace"));
                    return;
                }
                if(txtPassword.Password.Trim()== string.Empty)
                {
                    MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.NoEmpPassword"));
                    return;
                }
                if(txtPassword.Password.Equals(txtConfirmPassword.Password)==false)
                {
                    MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.InconsistentPassword"));
                    return;
                }
                // The name is checked against the store last, after the cheaper input checks, and
                // on a clash the name is selected for editing.
                if (IsUserExist()==true)
                {
                    MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.UserExist"));
                    txtUserName.Focus();
                    txtUserName.SelectAll();
                    return;
                }
            }
            // Only this path sets DialogResult to true; Cancel just closes, so ShowDialog returns
            // false to the caller.
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        //检查用户名是否存在
        private bool IsUserExist()
        {
            // Every stored user is compared with the trimmed name using exact, case-sensitive
            // equality, and the loop keeps going after a match.
            bool isUserExist = false;
            UserDataAccessor userManager = new UserDataAccessor();
            foreach (UserInfo userInfo in userManager.GetAllUserInfos())
            {
                if (userInfo.UserName.Equals(txtUserName.Text.Trim()))
                {
                    isUserExist = true;
                }
            }
            return isUserExist;
        }
    }
}
