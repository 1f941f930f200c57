/*
 * Lists the user accounts in a grid and drives adding, deleting, editing and password changes for
 * them through modal dialogs. Refresh rebuilds the whole grid from UserDataAccessor each time,
 * turning every UserInfo and its permission codes into display strings in MyUserInfo rows. Each
 * button handler reads the single selected row, writes through a fresh UserDataAccessor and then
 * calls Refresh, so the grid shows what was stored. Update_Click reverses Refresh by parsing the
 * row's display strings back into a UserInfo. An account named "admin" cannot be deleted or
 * updated here.
 */
using Qualero.LineGene.Models;
using Qualero.LineGene.DataAccessors;
using System.Collections.Generic;
using System.Windows.Controls;
using System;
using System.Linq;
using MsgBoxHelper;
using System.Windows;

namespace Qualero.LineGene.View.UI.Windows
{
    /// <summary>
    /// UserManagementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagementWindow : Window
    {
        /// <summary>
        /// Maps keys 1 to 4 to the localized labels for the permission codes "user:manage",
        /// "exper:run", "exper:view" and "exper:manage", in that order; Refresh uses it to build
        /// each row's permission text.
        /// </summary>
        private Dictionary<int, string> transform = new Dictionary<int, string>();
        public UserManagementWindow()
        {
            InitializeComponent();
            // The labels are added before Refresh runs, because Refresh reads them through the
            // indexer, which would throw KeyNotFoundException for a missing key.
            transform.Add(1, I18nHelper.GetMessage("UserUpdateWindow.UserManage"));
            transform.Add(2, I18nHelper.GetMessage("UserUpdateWindow.ExperRun"));
            transform.Add(3, I18nHelper.GetMessage("UserUpdateWindow.ExperView"));
            transform.Add(4, I18nHelper.GetMessage("UserUpdateWindow.ExperManage"));
            Refresh();
        }

        /// <summary>
        /// Replaces the grid's ItemsSource with a new list built from every stored user, one
        /// MyUserInfo per UserInfo, and discards the previous rows and selection.
        /// </summary>
        private void Refresh()
        {
            UserDataAccessor userDataAccessor = new UserDataAccessor();
            IList<MyUserInfo> myUser = new List<MyUserInfo>();
            foreach(UserInfo user in userDataAccessor.GetAllUserInfos())
            {
                MyUserInfo userInfo = new MyUserInfo();
                userInfo.UserID = user.UserID;
                userInfo.UserName = user.UserName;
                userInfo.Password = user.Password;
                userInfo.PasswordSalt = user.PasswordSalt;
                // The booleans become the localized YES or NO text, and Update_Click later
                // compares against that same text to recover them.
                if(user.Disabled==true)
                {
                    userInfo.Disabled = I18nHelper.GetMessage("UserManagementWindow.YES");
                }
                else
                {
                    userInfo.Disabled = I18nHelper.GetMessage("UserManagementWindow.NO");
                }
                if (user.Locked == true)
                {
                    userInfo.Locked = I18nHelper.GetMessage("UserManagementWindow.YES");
                }
                else
                {
                    userInfo.Locked = I18nHelper.GetMessage("UserManagementWindow.NO");
                }
                // Times are stored in the row as text with second precision, and Update_Click
                // parses this text back to a DateTime.
                userInfo.CreateTime = user.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
                // A time whose date formats as 0001-01-01 is the DateTime default and is shown as
                // an empty cell; Update_Click uses that empty string to skip parsing.
                if(user.LastLoginTime.ToString("yyyy-MM-dd")== "0001-01-01")
                {
                    userInfo.LastLoginTime = string.Empty;
                }
                else
                {
                    userInfo.LastLoginTime = user.LastLoginTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                userInfo.LastLoginAddress = user.LastLoginAddress;
                if(user.LastLockedTime.ToString("yyyy-MM-dd")== "0001-01-01")
                {
                    userInfo.LastLockedTime = string.Empty;
                }
                else
                {
                    userInfo.LastLockedTime = user.LastLockedTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                userInfo.FailedPasswordAttemptCount = user.FailedPasswordAttemptCount;

                // words collects the labels, and i marks whether one is already in it, so only the
                // labels after the first get a ", " before them. For example, the codes
                // "user:manage" and "exper:view" give the first label, a comma and the third
                // label. A code not among the four is skipped, and a user with no known codes
                // keeps null.
                string words = null;
                int i = 0;
                foreach (string permission in userDataAccessor.GetUserAllPermissions(user.UserID))
                {
                    if (permission == "user:manage")
                    {
                        if (i == 0)
                        {
                            words = transform[1];
                            i++;
                        }
                        else
                        {
                            words = words + ", " + transform[1];
                        }
                    }
                    else if (permission == "exper:run")
                    {
                        if (i == 0)
                        {
                            words = transform[2];
                            i++;
                        }
                        else
                        {
                            words = words + ", " + transform[2];
                        }
                    }
                    else if (permission == "exper:view")
                    {
                        if (i == 0)
                        {
                            words = transform[3];
                            i++;
                        }
                        else
                        {
                            words = words + ", " + transform[3];
                        }
                    }
                    else if (permission == "exper:manage")
                    {
                        if (i == 0)
                        {
                            words = transform[4];
                            i++;
                        }
                        else
                        {
                            words = words + ", " + transform[4];
                        }
                    }
                }
                userInfo.Permission = words;
                myUser.Add(userInfo);
            }
            // The new list is set on each call, so the grid always shows a complete fresh
            // snapshot.
            gridUsers.ItemsSource = myUser;
        }

        //删除账号
        private void Del_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from the data layer is caught and its message is shown in an error box
            // instead of escaping the click handler.
            try
            {
                // Only one row may be chosen; with several, SelectedItem would be just one of
                // them, so the action is refused.
                if(gridUsers.SelectedItems.Count>1)
                {
                    MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.SelectOnlyOneLine"));
                    return;
                }
                MyUserInfo myUserInfo = gridUsers.SelectedItem as MyUserInfo;
                if (myUserInfo != null)
                {
                    // The comparison is exact and case-sensitive, so only the name "admin" exactly
                    // as written is protected.
                    if (myUserInfo.UserName.Equals("admin"))
                    {
                        MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.AdminCannotBeDeleted"));
                        return;
                    }
                    if (MsgBoxHelper.MsgBox.ShowYesNo(I18nHelper.GetMessage("UserManagementWindow.IsDelete")) == MsgBoxResult.Yes)
                    {
                        // The user row is removed first, then the user's permissions, and the grid
                        // is reloaded before the success message is shown.
                        UserDataAccessor userDataAccessor = new UserDataAccessor();
                        userDataAccessor.DeleteUser(myUserInfo.UserID);
                        userDataAccessor.DeleteUserAllPermissions(myUserInfo.UserID);
                        Refresh();
                        MsgBoxHelper.MsgBox.ShowInformation(I18nHelper.GetMessage("UserManagementWindow.DeleteSuccess"));
                    }
                }
                else
                {
                    MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.SelectLine"));
                }
            }
            catch(Exception err)
            {
                MsgBoxHelper.MsgBox.ShowError(err.Message);
            }
        }

        //新增账号
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The salt is created only after the dialog returns true, so a cancelled dialog
                // writes nothing.
                EncryptionHelper encryption = new EncryptionHelper();
                UserUpdateWindow userAddWindow = new UserUpdateWindow(true);
                if (userAddWindow.ShowDialog() == true)
                {
                    
                    string passwordSalt=encryption.GetRandomString();
                    UserInfo user = new UserInfo();
                    user.UserName = userAddWindow.txtUserName.Text;
                    // The stored password is the MD5 hash of the salt followed by the typed
                    // password, and the salt is stored next to it so the same input can be hashed
                    // again for a check.
                    user.Password = encryption.Md5Encrypt(passwordSalt+userAddWindow.txtPassword.Password);
                    user.PasswordSalt = passwordSalt;
                    user.Disabled = false;
                    user.Locked = false;
                    user.CreateTime = DateTime.Now;
                    // The dialog already checked the name in add mode, but the name is checked
                    // again here against the store before anything is inserted.
                    UserDataAccessor userDataAccessor = new UserDataAccessor();
                    //查询新建的用户名是否存在
                    if(userDataAccessor.IsUserNameExisted(user))
                    {
                        MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.UserNameAlreadyExisted"));
                        return;
                    }
                    // The new ID is taken from the last record GetAllUserInfos returns, so this
                    // relies on the inserted user coming last in that list.
                    userDataAccessor.InsertUser(user);
                    //获取新建用户的ID
                    int userid = userDataAccessor.GetAllUserInfos().Last().UserID;
                    //设置新建用户权限
                    UserPermission userPermission = new UserPermission();
                    // One UserPermission object is reused and one row is inserted for each checked
                    // box, in the order user:manage, exper:run, exper:view, exper:manage; with no
                    // boxes checked the user gets no permissions.
                    if (userAddWindow.UserManage.IsChecked == true)
                    {
                        userPermission.UserID = userid;
                        userPermission.Permission = "user:manage";
                        userDataAccessor.InsertUserPermission(userPermission);
                    }
                    if (userAddWindow.ExperRun.IsChecked == true)
                    {
                        userPermission.UserID = userid;
                        userPermission.Permission = "exper:run";
                        userDataAccessor.InsertUserPermission(userPermission);
                    }
                    if (userAddWindow.ExperView.IsChecked == true)
                    {
                        userPermission.UserID = userid;
                        userPermission.Permission = "exper:view";
                        userDataAccessor.InsertUserPermission(userPermission);
                    }
                    if (userAddWindow.ExperManage.IsChecked == true)
                    {
                        userPermission.UserID = userid;
                        userPermission.Permission = "exper:manage";
                        userDataAccessor.InsertUserPermission(userPermission);
                    }
                    // Refresh runs only after the user and all permission rows are written, so the
                    // new row shows its full permission text.
                    Refresh();
                }
            }
            catch(Exception err)
            {
                MsgBoxHelper.MsgBox.ShowError(err.Message);
            }
        }

        //修改密码
        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            // This handler has no try/catch, so an exception from the dialog or Refresh is not
            // turned into a message box here.
            if (gridUsers.SelectedItems.Count > 1)
            {
                MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.SelectOnlyOneLine"));
                return;
            }
            MyUserInfo myUserInfo = gridUsers.SelectedItem as MyUserInfo;
            if (myUserInfo == null)
            {
                MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.SelectLine"));
                return;
            }
            // Only ID, name, hash and salt are passed on, and the dialog gets nothing else about
            // the user.
            UserInfo user = new UserInfo()
            {
                UserID = myUserInfo.UserID,
                UserName = myUserInfo.UserName,
                Password = myUserInfo.Password,
                PasswordSalt = myUserInfo.PasswordSalt
            };
            ChangePasswordWindow view = new ChangePasswordWindow(user);
            // Setting Owner ties the modal dialog to this window, and the grid reloads only when
            // the dialog returns true.
            view.Owner = this;
            if(view.ShowDialog()==true)
            {
                Refresh();
            }
        }

        /// <summary>
        /// 更新用户信息
        /// </summary>
        private void Update_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(gridUsers.SelectedItems.Count > 1)
                {
                    MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.SelectOnlyOneLine"));
                    return;
                }
                // The dialog is opened in edit mode, which hides the password boxes, and its
                // controls are filled from the row before ShowDialog.
                EncryptionHelper encryption = new EncryptionHelper();
                UserUpdateWindow userUpdateWindow = new UserUpdateWindow(false);
                UserDataAccessor userDataAccessor = new UserDataAccessor();
                MyUserInfo myUserInfo = gridUsers.SelectedItem as MyUserInfo;
                if (myUserInfo != null)
                {
                    if (myUserInfo.UserName.Equals("admin"))
                    {
                        MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.AdminCannotBeUpdate"));
                        return;
                    }
                    // Each known permission code ticks its box; the boxes are assumed unticked at
                    // start, so a code the user lacks stays unticked.
                    foreach (string permission in userDataAccessor.GetUserAllPermissions(myUserInfo.UserID))
                    {
                        if(permission.Equals("user:manage"))
                        {
                            userUpdateWindow.UserManage.IsChecked = true;
                        }
                        else if(permission.Equals("exper:run"))
                        {
                            userUpdateWindow.ExperRun.IsChecked = true;
                        }
                        else if (permission.Equals("exper:view"))
                        {
                            userUpdateWindow.ExperView.IsChecked = true;
                        }
                        else if (permission.Equals("exper:manage"))
                        {
                            userUpdateWindow.ExperManage.IsChecked = true;
                        }
                    }
                    // The unlock option is shown only for a locked user, and the OK and Cancel
                    // buttons move up by 100 instead of the 200 set in edit mode, leaving room for
                    // that panel.
                    if(myUserInfo.Locked== I18nHelper.GetMessage("UserManagementWindow.YES"))
                    {
                        userUpdateWindow.StkUnlockUser.Visibility = Visibility.Visible;
                        userUpdateWindow.lbUnlockUser.Visibility = Visibility.Visible;
                        userUpdateWindow.btnOK.Margin = new Thickness(0, -100, 0, 0);
                        userUpdateWindow.btnCancel.Margin = new Thickness(20, -100, 0, 0);
                    }
                    else
                    {
                        userUpdateWindow.StkUnlockUser.Visibility = Visibility.Hidden;
                        userUpdateWindow.lbUnlockUser.Visibility = Visibility.Hidden;
                    }
                    userUpdateWindow.txtUserName.Text = myUserInfo.UserName;
                    userUpdateWindow.txtPassword.Password = null;
                    // The "do not unlock" choice is preset, so a locked user stays locked unless
                    // the operator picks unlock.
                    userUpdateWindow.NotUnlockUser.IsChecked = true; 
                    if (myUserInfo.Disabled== I18nHelper.GetMessage("UserManagementWindow.YES"))
                    {
                        userUpdateWindow.DisabledAccount.IsChecked = true;
                    }
                    else
                    {
                        userUpdateWindow.NotDisabledAccount.IsChecked = true;
                    }
                    if (userUpdateWindow.ShowDialog() == true)
                    {
                        UserInfo user = new UserInfo();
                        string passwordSalt = encryption.GetRandomString();
                        user.UserID = myUserInfo.UserID;
                        user.UserName = userUpdateWindow.txtUserName.Text;
                        // An empty password box keeps the old hash and salt. Any typed text gets a
                        // new salt and hash, made the same way as in Add_Click.
                        if (userUpdateWindow.txtPassword.Password != string.Empty)
                        {
                            user.Password = encryption.Md5Encrypt(passwordSalt + userUpdateWindow.txtPassword.Password);
                            user.PasswordSalt = passwordSalt;
                        }
                        else
                        {
                            user.Password = myUserInfo.Password;
                            user.PasswordSalt = myUserInfo.PasswordSalt;
                        }
                        if (userUpdateWindow.DisabledAccount.IsChecked == true)
                        {
                            user.Disabled = true;
                        }
                        else
                        {
                            user.Disabled = false;
                        }

                        // The panel's visibility tells whether the user was locked when the dialog
                        // opened. Unlocking sets Locked to false and clears the failed-attempt
                        // count to 0. Keeping the lock keeps the old count. If the panel was
                        // hidden, only the count is carried over.
                        if (userUpdateWindow.StkUnlockUser.Visibility == Visibility.Visible)
                        {
                            if (userUpdateWindow.UnlockUser.IsChecked == true)
                            {
                                user.Locked = false;
                                user.FailedPasswordAttemptCount = 0;
                            }
                            else
                            {
                                user.Locked = true;
                                user.FailedPasswordAttemptCount = myUserInfo.FailedPasswordAttemptCount;
                            }
                        }
                        else
                        {
                            user.FailedPasswordAttemptCount = myUserInfo.FailedPasswordAttemptCount;
                        }
                        

                        // The stored times are rebuilt from the grid's display text; an empty text
                        // leaves the field unset rather than parsing it.
                        user.CreateTime = Convert.ToDateTime(myUserInfo.CreateTime);
                        if (myUserInfo.LastLoginTime != string.Empty)
                        {
                            user.LastLoginTime = Convert.ToDateTime(myUserInfo.LastLoginTime);
                        }
                        user.LastLoginAddress = myUserInfo.LastLoginAddress;
                        if (myUserInfo.LastLockedTime != string.Empty)
                        {
                            user.LastLockedTime = Convert.ToDateTime(myUserInfo.LastLockedTime);
                        }

                        // The old permissions are deleted before the user row is updated, and then
                        // only the ticked ones are inserted again, so the stored set matches the
                        // dialog exactly.
                        userDataAccessor.DeleteUserAllPermissions(user.UserID);
                        userDataAccessor.UpdateUser(user);
                        UserPermission userPermission = new UserPermission();
                        if (userUpdateWindow.UserManage.IsChecked == true)
                        {
                            userPermission.UserID = user.UserID;
                            userPermission.Permission = "user:manage";
                            userDataAccessor.InsertUserPermission(userPermission);
                        }
                        if (userUpdateWindow.ExperRun.IsChecked == true)
                        {
                            userPermission.UserID = user.UserID;
                            userPermission.Permission = "exper:run";
                            userDataAccessor.InsertUserPermission(userPermission);
                        }
                        if (userUpdateWindow.ExperView.IsChecked == true)
                        {
                            userPermission.UserID = user.UserID;
                            userPermission.Permission = "exper:view";
                            userDataAccessor.InsertUserPermission(userPermission);
                        }
                        if (userUpdateWindow.ExperManage.IsChecked == true)
                        {
                            userPermission.UserID = user.UserID;
                            userPermission.Permission = "exper:manage";
                            userDataAccessor.InsertUserPermission(userPermission);
                        }

                        Refresh();
                    }
                }
                else
                {
                    MsgBoxHelper.MsgBox.ShowWarning(I18nHelper.GetMessage("UserManagementWindow.SelectLine"));
                }

                
            }
            catch (Exception err)
            {
                MsgBoxHelper.MsgBox.ShowError(err.Message);
            }
        }


        /// <summary>
        /// Holds one grid row. Flags and times are kept as display strings, while the ID, password
        /// hash, salt and failed-attempt count are kept raw so the handlers can write them back.
        /// </summary>
        private class MyUserInfo
        {
            public int UserID { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
            public string PasswordSalt { get; set; }
            public string Disabled { get; set; }
            public string Locked { get; set; }
            public string CreateTime { get; set; }
            public string LastLoginTime { get; set; }
            public string LastLoginAddress { get; set; }
            public string LastLockedTime { get; set; }
            public int FailedPasswordAttemptCount { get; set; }
            public string Permission { get; set; }
        }
    }
}
