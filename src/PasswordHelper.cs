using System.Windows;
using System.Windows.Controls;

namespace Agilent.Aria.SQLServerInstallWrapper
{
    /// <summary>
    /// Represents the password helper.
    /// </summary>
    public static class PasswordHelper
    {
        /// <summary>
        /// Password.
        /// </summary>
        public static readonly DependencyProperty Password =
             DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper),
             new PropertyMetadata(string.Empty, OnPasswordChanged));

        /// <summary>
        /// BindPassword.
        /// </summary>
        public static readonly DependencyProperty BindPassword =
            DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordHelper),
            new PropertyMetadata(false, OnBindPasswordChanged));

        /// <summary>
        /// UpdatingPassword
        /// </summary>
        private static readonly DependencyProperty UpdatingPassword =
        DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordHelper),
        new PropertyMetadata(false));

        /// <summary>
        /// OnPasswordChanged
        /// </summary>
        /// <param name="d">d</param>
        /// <param name="e">e</param>
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Password is only acted on when BindPassword is true on the same element; with it
            // false, changes to the attached value never reach the box.
            var passwordBox = d as PasswordBox;
            if (d == null || !GetBindPassword(d))
            {
                return;
            }

            // Detach before writing to the box so that setting Password below does not re-enter
            // HandlePasswordChanged; the handler is attached again at the end, so any existing
            // subscription is replaced rather than doubled.
            passwordBox.PasswordChanged -= HandlePasswordChanged;
            var newPassword = (string)e.NewValue;

            // The flag is true while HandlePasswordChanged is pushing the box's own text into this
            // property; writing it back then would reset the caret and echo the value, so only
            // changes that come from the binding are copied into the box.
            if (!GetUpdatingPassword(passwordBox))
            {
                passwordBox.Password = newPassword;
            }

            passwordBox.PasswordChanged += HandlePasswordChanged;
        }

        /// <summary>
        /// OnBindPasswordChanged
        /// </summary>
        /// <param name="dp">dp</param>
        /// <param name="e">e</param>
        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            // When the BindPassword attached property is set on a PasswordBox, 
            // start listening to its PasswordChanged event
            var passwordBox = dp as PasswordBox;
            if (passwordBox == null)
            {
                return;
            }

            // Unsubscribing on the old value and subscribing on the new one keeps at most one
            // PasswordChanged handler per box when BindPassword is toggled.
            var oldBindPassword = (bool)e.OldValue;
            var newBindPassword = (bool)e.NewValue;

            if (oldBindPassword)
            {
                passwordBox.PasswordChanged -= HandlePasswordChanged;
            }

            if (newBindPassword)
            {
                passwordBox.PasswordChanged += HandlePasswordChanged;
            }
        }

        /// <summary>
        /// HandlePasswordChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            // The flag brackets SetPassword so OnPasswordChanged can tell this round trip apart
            // from a change made by the binding source.
            var passwordBox = sender as PasswordBox;

            // set a flag to indicate that we're updating the password
            SetUpdatingPassword(passwordBox, true);
            // push the new password into the Password property
            SetPassword(passwordBox, passwordBox.Password);
            SetUpdatingPassword(passwordBox, false);
        }

        /// <summary>
        /// SetBindPassword
        /// </summary>
        /// <param name="dp">dp</param>
        /// <param name="value">value</param>
        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            // Attached property accessors; BindPassword must be set on a PasswordBox for Password
            // to be kept in sync in either direction.
            dp.SetValue(BindPassword, value);
        }

        /// <summary>
        /// GetBindPassword
        /// </summary>
        /// <param name="dp">dp</param>
        /// <returns>get bind password</returns>
        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(BindPassword);
        }

        /// <summary>
        /// GetPassword
        /// </summary>
        /// <param name="dp">dp</param>
        /// <returns>get password</returns>
        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(Password);
        }

        /// <summary>
        /// SetPassword
        /// </summary>
        /// <param name="dp">dp</param>
        /// <param name="value">value</param>
        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(Password, value);
        }

        /// <summary>
        /// GetUpdatingPassword
        /// </summary>
        /// <param name="dp">dp</param>
        /// <returns>get updating password</returns>
        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            // UpdatingPassword is private and used only by HandlePasswordChanged and
            // OnPasswordChanged as a re-entrancy guard.
            return (bool)dp.GetValue(UpdatingPassword);
        }

        /// <summary>
        /// SetUpdatingPassword
        /// </summary>
        /// <param name="dp">dp</param>
        /// <param name="value">value</param>
        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }
    }
}
