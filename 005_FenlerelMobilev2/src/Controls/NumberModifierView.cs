/*
 * A stepper control: a three-column grid holding a minus button, the number and a plus button.
 * Number, Min and Max each call Refresh on change; Refresh rewrites the label and disables a
 * button once Number reaches the matching limit. A press goes through Change, which computes the
 * next value, drops it if it falls outside Min..Max, and otherwise stores it and then runs Command
 * if that command can execute with CommandParameter. Number is two-way, so the new value reaches
 * its bound source before the command runs.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// A number between a minus and a plus button. Each press moves Number by one within
    /// Min..Max and then executes Command with CommandParameter; a press at the limit does
    /// nothing.
    /// </summary>
    public class NumberModifierView : ContentView
    {
        public static readonly BindableProperty NumberProperty =
            BindableProperty.Create(nameof(Number), typeof(int), typeof(NumberModifierView), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((NumberModifierView)bindable).Refresh());

        public static readonly BindableProperty MinProperty =
            BindableProperty.Create(nameof(Min), typeof(int), typeof(NumberModifierView), 0,
                propertyChanged: (bindable, oldValue, newValue) => ((NumberModifierView)bindable).Refresh());

        /// <summary>
        /// With the default int.MaxValue, the plus button stays enabled for every value below
        /// int.MaxValue unless Max is set.
        /// </summary>
        public static readonly BindableProperty MaxProperty =
            BindableProperty.Create(nameof(Max), typeof(int), typeof(NumberModifierView), int.MaxValue,
                propertyChanged: (bindable, oldValue, newValue) => ((NumberModifierView)bindable).Refresh());

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NumberModifierView), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NumberModifierView), null);

        private readonly Button minusButton;
        private readonly Button plusButton;
        private readonly Label numberLabel;

        public NumberModifierView()
        {
            minusButton = new Button { Text = "-", Padding = 0 };
            minusButton.Clicked += (sender, e) => Change(-1);
            plusButton = new Button { Text = "+", Padding = 0 };
            plusButton.Clicked += (sender, e) => Change(1);
            numberLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            var grid = new Grid { ColumnSpacing = 0 };
            // Three equal star columns give each button and the label a third of the width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Children.Add(minusButton, 0, 0);
            grid.Children.Add(numberLabel, 1, 0);
            grid.Children.Add(plusButton, 2, 0);
            Content = grid;
            // Draws the initial state: label "0", minus disabled because 0 is not above Min 0, and
            // plus enabled.
            Refresh();
        }

        public int Number
        {
            get { return (int)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        public int Min
        {
            get { return (int)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public int Max
        {
            get { return (int)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Number is set (and written back through its binding) before Command runs, so the
        /// command sees the new value.
        /// </summary>
        private void Change(int step)
        {
            var number = Number + step;
            // Example: with Number 0 and Min 0, minus gives -1, which is below Min, so the press
            // is ignored and Command does not run.
            if (number < Min || number > Max)
            {
                return;
            }
            Number = number;

            // Read once, so the null check and both calls use the same command instance.
            var command = Command;
            // A command that cannot execute is skipped; Number keeps its new value either way.
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// Number is not clamped here. With Number 12 and Max 10, minus stays enabled, but a press
        /// computes 11, which is still above Max, so nothing changes.
        /// </summary>
        private void Refresh()
        {
            numberLabel.Text = Number.ToString();
            minusButton.IsEnabled = Number > Min;
            plusButton.IsEnabled = Number < Max;
        }
    }
}
