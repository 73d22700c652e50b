/*
 * A Thumb that also implements ICommandSource through Command, CommandParameter and CommandTarget
 * dependency properties. Setting Command detaches the stored CanExecuteChanged handler from the
 * previous command and attaches a new one to the new command. Each attach, detach and
 * CanExecuteChanged notification recomputes _CommandCanExecute.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Controls.Internal;

namespace LorlaNor.Primitives {
    public class ExtendedThumb : Thumb, ICommandSource {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ExtendedThumb),
                                        new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCommandChanged)));
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ExtendedThumb),
                                        new FrameworkPropertyMetadata((object)null));

        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(ExtendedThumb),
                                        new FrameworkPropertyMetadata((IInputElement)null));

        /// <summary>
        /// Starts true and is set by UpdateCanExecute from whether a Command is assigned and from
        /// the CommandHelper design-mode check.
        /// </summary>
        private bool _CommandCanExecute = true;
        public ICommand Command {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Forwards the property change to the virtual overload so subclasses can react to command
        /// replacement.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ExtendedThumb source = (ExtendedThumb)d;
            ICommand oldCommand = (ICommand)e.OldValue;
            ICommand newCommand = source.Command;

            source.OnCommandChanged(oldCommand, newCommand);
        }
        [Obfuscation(Feature = "rename", Exclude = false, ApplyToMembers = true)]
        protected virtual void OnCommandChanged(ICommand oldCommand, ICommand newCommand) {
            if (oldCommand != null) {
                UnHookCommand(oldCommand);
            }
            if (newCommand != null) {
                HookCommand(newCommand);
            }
        }

        public object CommandParameter {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IInputElement CommandTarget {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// Holds only the most recently created handler, which is the instance removed when that
        /// command is later replaced.
        /// </summary>
        private EventHandler _CanExecuteChangedHandler;

        /// <summary>
        /// The delegate is stored before subscribing so UnHookCommand can later remove the
        /// identical instance.
        /// </summary>
        private void HookCommand(ICommand command) {
            EventHandler handler = new EventHandler(OnCanExecuteChanged);
            _CanExecuteChangedHandler = handler;
            command.CanExecuteChanged += handler;

            UpdateCanExecute();
        }

        /// <summary>
        /// OnCommandChanged unhooks before hooking, so at this point the stored handler is still
        /// the one attached to the old command.
        /// </summary>
        private void UnHookCommand(ICommand command) {
            EventHandler handler = _CanExecuteChangedHandler;
            if (handler != null) {
                command.CanExecuteChanged -= handler;
            }

            UpdateCanExecute();
        }

        private void OnCanExecuteChanged(object sender, EventArgs e) {
            UpdateCanExecute();
        }

        /// <summary>
        /// During a command change this reads the property's new value, so the flag reflects the
        /// incoming command even while the old one is being unhooked.
        /// </summary>
        void UpdateCanExecute() {
            _CommandCanExecute = Command == null || CommandHelper.IsInDesignMode(this);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonUp(e);
        }
    }
}
