/*
 * Lets a PasswordBox take part in two-way data binding through a SecureString dependency property,
 * since PasswordBox.Password is a plain CLR property that bindings cannot target. Typing in the
 * box raises PasswordChanged, which pushes the box's SecurePassword into BindableSecureString. A
 * new value arriving from the binding source is written into the box as plain text.
 * _isInternalUpdate stops the first direction from triggering the second.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using caltevia.Common.WPF.MVVM.Behaviors;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.UIHelper
{
    /// <summary>
    /// Use the "behaviors" XAML namespace prefix:
    /// 
    ///   xmlns:behaviors="clr-namespace:DalviLio.Archivio.MOP.OutlookAddin.UI.UIHelper"
    /// 
    /// to declare the namespace, and then:
    /// 
    ///   <behaviors:PasswordBoxBindableSecureStringBehavior BindableSecureString="{Binding MySecurePassword}"/>
    /// 
    /// to use the behavior.
    /// </summary>
    public class PasswordBoxBindableSecureStringBehavior
        : Behavior<PasswordBox>
    {
        /// <summary>
        /// True only while passwordBox_PasswordChanged is writing the property, so the change
        /// callback can tell its own write from one made by the binding.
        /// </summary>
        private bool _isInternalUpdate;

        protected override void OnAttached(PasswordBox parent)
        {
            base.OnAttached(parent);
            parent.PasswordChanged += passwordBox_PasswordChanged;
        }

        protected override void OnDetached()
        {
            Parent.PasswordChanged -= passwordBox_PasswordChanged;
            base.OnDetached();
        }

        /// <summary>
        /// Two-way by default, so a plain binding in XAML carries typed passwords back to the
        /// source without Mode being set.
        /// </summary>
        public static readonly DependencyProperty BindableSecureStringProperty =
             DependencyProperty.Register(
                 "BindableSecureString",
                 typeof(SecureString),
                 typeof(PasswordBoxBindableSecureStringBehavior),
                 new FrameworkPropertyMetadata(
                     null,
                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                     OnBindableSecureStringPropertyChanged));
        public SecureString BindableSecureString
        {
            get { return (SecureString)GetValue(BindableSecureStringProperty); }
            set { SetValue(BindableSecureStringProperty, value); }
        }

        private static void OnBindableSecureStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newString = e.NewValue as SecureString;

            var behavior = d as PasswordBoxBindableSecureStringBehavior;
            // Without this check, the box's own update would be written back into the box.
            if (behavior == null || behavior._isInternalUpdate)
            {
                return;
            }

            if (newString == null)
            {
                behavior.Parent.Password = null;
            }
            else
            {
                // PasswordBox accepts only a string here, so the password briefly exists as a
                // managed string. Setting it raises PasswordChanged, and the flag check above
                // ignores that write-back.
                behavior.Parent.Password =
                    newString.ConvertToUnsecureString();
            }
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _isInternalUpdate = true;
            try
            {
                var passwordBox = sender as PasswordBox;
                if (passwordBox != null)
                {
                    BindableSecureString = passwordBox.SecurePassword;
                }
            }
            finally
            {
                _isInternalUpdate = false;
            }
        }
    }
}
