/*
 * Restricts what a TextBox accepts to a character set built from its dependency properties. ASCII
 * letters, digits, spaces, dashes and underscores are allowed by default, while the decimal
 * separator, the colon and extra characters must be turned on. Typed text is checked before it
 * reaches the box and space is checked at key-down. Pasted text is filtered after the paste by
 * rebuilding the whole Text from its valid characters. IsCharacterValid holds the rule that all
 * three paths share.
 */
using System.Linq;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using caltevia.Common.WPF.MVVM.Behaviors;

namespace DalviLio.Archivio.MOP.OutlookAddin.UI.UIHelper
{
    public class TextBoxInputValidationBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty AllowDashesProperty = DependencyProperty.Register("AllowDashes", typeof(bool), typeof(TextBoxInputValidationBehavior), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowSpacesProperty = DependencyProperty.Register("AllowSpaces", typeof(bool), typeof(TextBoxInputValidationBehavior), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowDigitsProperty = DependencyProperty.Register("AllowDigits", typeof(bool), typeof(TextBoxInputValidationBehavior), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowCharactersProperty = DependencyProperty.Register("AllowCharacters", typeof(bool), typeof(TextBoxInputValidationBehavior), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowDecimalSeparatorProperty = DependencyProperty.Register("AllowDecimalSeparator", typeof(bool), typeof(TextBoxInputValidationBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty AllowTimeSeparatorProperty = DependencyProperty.Register("AllowTimeSeparator", typeof(bool), typeof(TextBoxInputValidationBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty AdditionalValidCharactersProperty = DependencyProperty.Register("AdditionalValidCharacters", typeof(string), typeof(TextBoxInputValidationBehavior), new PropertyMetadata(null));

        public bool AllowCharacters
        {
            get { return (bool) GetValue(AllowCharactersProperty); }
            set { SetValue(AllowCharactersProperty, value); }
        }

        public bool AllowDigits
        {
            get { return (bool) GetValue(AllowDigitsProperty); }
            set { SetValue(AllowDigitsProperty, value); }
        }

        public bool AllowSpaces
        {
            get { return (bool) GetValue(AllowSpacesProperty); }
            set { SetValue(AllowSpacesProperty, value); }
        }

        public bool AllowDashes
        {
            get { return (bool) GetValue(AllowDashesProperty); }
            set { SetValue(AllowDashesProperty, value); }
        }

        public bool AllowDecimalSeparator
        {
            get { return (bool) GetValue(AllowDecimalSeparatorProperty); }
            set { SetValue(AllowDecimalSeparatorProperty, value); }
        }

        public bool AllowTimeSeparator
        {
            get { return (bool) GetValue(AllowTimeSeparatorProperty); }
            set { SetValue(AllowTimeSeparatorProperty, value); }
        }

        public string AdditionalValidCharacters
        {
            get { return (string) GetValue(AdditionalValidCharactersProperty); }
            set { SetValue(AdditionalValidCharactersProperty, value); }
        }

        protected override void OnAttached(TextBox parent)
        {
            parent.PreviewTextInput += OnPreviewTextInput;
            parent.PreviewKeyDown += OnPreviewKeyDown;
            // handledEventsToo is true because TextBox marks the commands it executes as handled,
            // so this handler runs after the paste has already inserted the text.
            parent.AddHandler(CommandManager.ExecutedEvent, new RoutedEventHandler(OnTextPasted), true);
        }

        protected override void OnDetached()
        {
            Parent.PreviewTextInput -= OnPreviewTextInput;
            Parent.PreviewKeyDown -= OnPreviewKeyDown;
            // A new delegate for the same instance method compares equal, so this removes the one
            // added in OnAttached.
            Parent.RemoveHandler(CommandManager.ExecutedEvent, new RoutedEventHandler(OnTextPasted));
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // If any character is invalid, the whole input is dropped, not just that character.
            if (!AreCharactersValid(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // WPF TextBox does not raise PreviewTextInput for the space key, so spaces are blocked
            // here.
            if (e.Key == Key.Space && !AllowSpaces)
            {
                e.Handled = true;
            }
        }

        private void OnTextPasted(object sender, RoutedEventArgs e)
        {
            var executedArgs = e as ExecutedRoutedEventArgs;
            if (executedArgs != null)
            {
                if (executedArgs.Command == ApplicationCommands.Paste)
                {
                    // Filters the full Text after the paste, so characters entered earlier are
                    // checked again too.
                    string newText = RemoveInvalidCharacters(Parent.Text);
                    // Assigning only when something changed avoids a needless Text update after a
                    // clean paste.
                    if (newText != Parent.Text)
                    {
                        Parent.Text = newText;
                    }
                }
            }
        }

        private string RemoveInvalidCharacters(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }

            var resultBuilder = new StringBuilder();
            foreach (char character in source)
            {
                // Pasted text is already in Parent.Text, so IsCharacterValid rejects a separator
                // that appears anywhere in it; the second clause keeps the first occurrence
                // instead. With ',' as the separator, '1,2,3' becomes '1,23'.
                if (IsCharacterValid(character) ||
                     (AllowDecimalSeparator && 
                       character.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator &&
                       !resultBuilder.ToString().Contains(character)))
                {
                    resultBuilder.Append(character);
                }
            }

            return resultBuilder.ToString();
        }

        private bool AreCharactersValid(string source)
        {
            return string.IsNullOrEmpty(source) || source.All(IsCharacterValid);
        }

        private bool IsCharacterValid(char character)
        {
            // Extra characters are accepted whatever the other flags say.
            if (!string.IsNullOrEmpty(AdditionalValidCharacters) && AdditionalValidCharacters.Contains(character))
            {
                return true;
            }

            // char.IsLetter alone would admit letters such as 'é'; the range checks limit letters
            // to ASCII.
            if (AllowCharacters && char.IsLetter(character)  &&
                 (CharWithinAsciiRange(character, 'A', 'Z') ||
                   CharWithinAsciiRange(character, 'a', 'z')))
            {
                return true;
            }

            // char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
            if (AllowDigits && char.IsDigit(character))
            {
                return true;
            }

            // Allows at most one separator: with ',' as the separator and '3,5' in the box,
            // another ',' is refused. A culture separator longer than one character never equals a
            // single character, so it is then never accepted.
            if (AllowDecimalSeparator && character.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator
                 && !Parent.Text.Contains(character))
            {
                return true;
            }

            if (AllowSpaces && character == ' ')
            {
                return true;
            }

            // AllowDashes covers the underscore as well.
            if (AllowDashes && (character == '-' || character == '_'))
            {
                return true;
            }

            // The colon is fixed and is not taken from the culture's time separator.
            return AllowTimeSeparator && character == ':';
        }

        private bool CharWithinAsciiRange(char character, int minAscii, int maxAscii)
        {
            // Inclusive comparison of character codes.
            return character >= minAscii && character <= maxAscii;
        }
    }
}
