/*
 * Dialog for changing one user's password. It verifies the old password against the salted hash it
 * was given. It then checks that the new password has no spaces, is not empty and matches the
 * confirmation. It stops at the first failing check. If all pass, it reloads the user's stored
 * row, sets a new salt and hash and writes the row back.
 */
using Qualero.LineGene.DataAccessors;
using Qualero.LineGene.Models;
using System.Linq;
using System.Windows;

namespace Qualero.LineGene.View.UI.Windows
{
    /// <summary>
    /// ChangePasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        private UserInfo user;
        public ChangePasswordWindow(UserInfo user)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.user = user;
            txtUserName.Text = user.UserName;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            EncryptionHelper encryption = new EncryptionHelper();
            // The hash is MD5 of salt followed by password, the same form that is stored. A user
            // whose salt or hash was not passed in cannot pass this check.
            if (encryption.Md5Encrypt(user.PasswordSalt + txtOldPassword.Password) != user.Password)
            {
                MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("ChangePasswordWindow.WrongOldPassword"));
                return;
            }
            // The space check comes first, so a password of only spaces shows the space message
            // rather than the empty one.
            if (txtNewPassword.Password.Contains(" "))
            {
                MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.PasswordCannotContainsSpace"));
                return;
            }
            if (txtNewPassword.Password == string.Empty)
            {
                MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.NoEmpPassword"));
                return;
            }
            if (txtNewPassword.Password.Equals(txtConfirmPassword.Password) == false)
            {
                MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.InconsistentPassword"));
                return;
            }
            //只修改该用户的密码和盐,其余保持不变
            UserDataAccessor userDataAccessor = new UserDataAccessor();
            // Reloading the row keeps the other columns at their current stored values, instead of
            // the few fields this window was given. First throws if the user was deleted
            // meanwhile.
            UserInfo storedUser = userDataAccessor.GetAllUserInfos().First(u => u.UserID == user.UserID);
            // A fresh salt on every change gives a different hash, even when the new password
            // equals the old one.
            storedUser.PasswordSalt = encryption.GetRandomString();
            storedUser.Password = encryption.Md5Encrypt(storedUser.PasswordSalt + txtNewPassword.Password);
            userDataAccessor.UpdateUser(storedUser);
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
