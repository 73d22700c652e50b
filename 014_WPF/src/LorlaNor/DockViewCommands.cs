/*
 * Defines the routed commands that move a dock view between floating, docked, auto-hidden,
 * tabbed-document, hidden, maximized and restored states, and binds their handlers once for the
 * whole DockView class. The static constructor runs after every command field is set, then
 * registers one class command binding per command. Most handlers first climb to the parent view
 * through GetParentDockView and act on that view rather than on the sender. The Maximize and
 * Restore handlers change the state of the window that hosts a floating view.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Controls.Internal;

namespace LorlaNor {
  [Obfuscation(Feature="rename",Exclude=true,ApplyToMembers=false)]
  public static class DockViewCommands {
    [Obfuscation(Feature="rename",Exclude=true)]
    public static RoutedCommand Float {
      get { return _Float; }
    }
    static RoutedCommand _Float = new RoutedCommand("Float", typeof(DockView));

    [Obfuscation(Feature="rename",Exclude=true)]
    public static RoutedCommand Dock {
      get { return _Dock; }
    }
    static RoutedCommand _Dock = new RoutedCommand("Dock", typeof(DockView));

    [Obfuscation(Feature="rename",Exclude=true)]
    public static RoutedCommand DockAsTabbedDocument {
      get { return _DockAsTabbedDocument; }
    }
    static RoutedCommand _DockAsTabbedDocument = new RoutedCommand(
      "DockAsTabbedDocument", 
      typeof(DockView)
    );

    [Obfuscation(Feature="rename",Exclude=true)]
    public static RoutedCommand AutoHide {
      get { return _AutoHide; }
    }
    static RoutedCommand _AutoHide = new RoutedCommand("AutoHide", typeof(DockView));

    [Obfuscation(Feature="rename",Exclude=true)]
    public static RoutedCommand ToggleAutoHide {
      get { return _ToggleAutoHide; }
    }
    static RoutedCommand _ToggleAutoHide = new RoutedCommand("ToggleAutoHide", typeof(DockView));

    [Obfuscation(Feature="rename",Exclude=true)]
    public static RoutedCommand Hide {
      get { return _Hide; }
    }
    static RoutedCommand _Hide = new RoutedCommand("Hide", typeof(DockView));

    [Obfuscation(Feature="rename",Exclude=true)]
    public static RoutedCommand Maximize {
      get { return _Maximize; }
    }
    static RoutedCommand _Maximize = new RoutedCommand("Maximize", typeof(DockView));

    [Obfuscation(Feature="rename",Exclude=true)]
    public static RoutedCommand Restore {
      get { return _Restore; }
    }
    static RoutedCommand _Restore = new RoutedCommand("Restore", typeof(DockView));

    /// <summary>
    /// Static field initializers run before this body in textual order, so every command passed to
    /// a CommandBinding below is already set and never null.
    /// </summary>
    static DockViewCommands() {
      RoutedCommand close = new RoutedCommand("Close", typeof(DockView));
      // Class bindings apply to every DockView instance, so sender is the DockView that handles
      // the routed command, which makes the casts below valid.
      CommandManager.RegisterClassCommandBinding(
        typeof(DockView),
        new CommandBinding(Float,
          delegate(object sender, ExecutedRoutedEventArgs e) {
            ((DockView)sender).GetParentDockView().Float(null);
          },
          delegate(object sender, CanExecuteRoutedEventArgs e) {
            DockView view = (DockView)sender;
            // Disabled while the parent is already floating.
            e.CanExecute = view.GetParentDockView().State != DockViewState.Float;
          }
        )
      );
      CommandManager.RegisterClassCommandBinding(
        typeof(DockView),
        new CommandBinding(
          Dock,
          delegate(object sender, ExecutedRoutedEventArgs e) {
            DockView view = (DockView)sender;
            DockView parentView = view.GetParentDockView();
            parentView.State = DockViewState.Docked;
            // Docking a document view also empties its parent into the container's document view.
            if (view.IsDocumentView) {
              DockView documentView = view.Container.GetDocumentView();
              // Index 0 is taken on each pass and RemoveItem shrinks Items, so with three items
              // the loop runs three times, moves them in their original order and stops when Count
              // reaches 0.
              while (parentView.Items.Count > 0) {
                DockItem item = parentView.Items[0];
                parentView.RemoveItem(item);
                documentView.Items.Add(item);
              }
            }
          },
          delegate (object sender, CanExecuteRoutedEventArgs e) {
            DockView view = (DockView)sender;
            e.CanExecute = view.GetParentDockView().State != DockViewState.Docked;
          }
        )
      );
      CommandManager.RegisterClassCommandBinding(
        typeof(DockView),
        new CommandBinding(
          DockAsTabbedDocument,
          delegate(object sender, ExecutedRoutedEventArgs e) {
            DockView view = (DockView)sender;
            view = view.GetParentDockView();
            DockContainer container = view.Container;
            // A view that is not in a container has no document view to join, so nothing happens.
            if (container == null) {
              return;
            }
            DockView documentView = container.GetDocumentView();
            // When there is no document view yet, one is created and added to the container's
            // Views before the split, so the target already belongs to the container.
            if (documentView == null) {
              documentView = new DockView();
              documentView.IsDocumentView = true;
              container.Views.Add(documentView);
            }
            view.SplitItemAt(0, System.Windows.Controls.Dock.Top, documentView, -1);
          },
          delegate(object sender, CanExecuteRoutedEventArgs e) {
            DockView view = (DockView)sender;
            view = view.GetParentDockView();
            DockContainer container = view.Container;
            // Mirrors the Execute handler: a view without a container is never enabled.
            if (container == null) {
              e.CanExecute = false;
              return;
            }
            DockView documentView = container.GetDocumentView();
            // A document view that exists but hides its header disables the command; when none
            // exists the command stays available because Execute will create one.
            if (documentView != null) {
              if (!documentView.HeaderVisible) {
                e.CanExecute = false;
                return;
              }
            }
            e.CanExecute = !view.IsDocumentView;
          }
        )
      );
      CommandManager.RegisterClassCommandBinding(
        typeof(DockView),
        new CommandBinding(AutoHide,
          delegate(object sender, ExecutedRoutedEventArgs e) {
            ((DockView)sender).GetParentDockView().State = DockViewState.AutoHide;
          },
          delegate(object sender, CanExecuteRoutedEventArgs e) {
            DockView view = (DockView)sender;
            // Only this rule reads the sender's own State; the other rules check the parent's
            // state.
            e.CanExecute = view.State != DockViewState.AutoHide;
          }
        )
      );
      // This binding and Hide have no CanExecute handler, so WPF reports them as always
      // executable.
      CommandManager.RegisterClassCommandBinding(
        typeof(DockView),
        new CommandBinding(ToggleAutoHide,
          delegate(object sender, ExecutedRoutedEventArgs e) {
            DockView view = (DockView)sender;
            view = view.GetParentDockView();
            // Docked switches to AutoHide, and AutoHide docks the DockView of the selected item;
            // any other state, such as Float, is ignored. SelectedItem is dereferenced directly,
            // so in AutoHide the view must have a selected item.
            if (view.State == DockViewState.Docked) {
              view.State = DockViewState.AutoHide;
            } else if (view.State == DockViewState.AutoHide) {
                view.SelectedItem.DockView.State = DockViewState.Docked;
            }
          }
        )
      );
      CommandManager.RegisterClassCommandBinding(
        typeof(DockView),
        new CommandBinding(Hide,
          delegate(object sender, ExecutedRoutedEventArgs e) {
            ((DockView)sender).GetParentDockView().CloseSelectedItem();
          }
        )
      );
      CommandManager.RegisterClassCommandBinding(
        typeof(DockView),
        new CommandBinding(Maximize,
          delegate(object sender, ExecutedRoutedEventArgs e) {
            DockView view = (DockView)sender;
            // Only floating views act, because only they live in their own window; the nearest
            // ancestor Window is the one that gets maximized.
            if (view.GetParentDockView().State == DockViewState.Float) {
              Window window = LayoutExtensions.FindAncestor<Window>(view);
              if (window != null) {
                window.WindowState = WindowState.Maximized;
              }
            }
          },
          delegate(object sender, CanExecuteRoutedEventArgs e) {
            DockView view = (DockView)sender;
            // CanExecute is false unless set, so for a view that is not floating, or that has no
            // ancestor window, the command stays disabled.
            if (view.GetParentDockView().State == DockViewState.Float) {
              Window window = LayoutExtensions.FindAncestor<Window>(view);
              e.CanExecute = window != null && window.WindowState != WindowState.Maximized;
            }
          }
        )
      );
      CommandManager.RegisterClassCommandBinding(
        typeof(DockView),
        new CommandBinding(Restore,
          delegate(object sender, ExecutedRoutedEventArgs e) {
            DockView view = (DockView)sender;
            if (view.GetParentDockView().State == DockViewState.Float) {
              Window window = LayoutExtensions.FindAncestor<Window>(view);
              if (window != null) {
                window.WindowState = WindowState.Normal;
              }
            }
          },
          delegate(object sender, CanExecuteRoutedEventArgs e) {
            DockView view = (DockView)sender;
            if (view.GetParentDockView().State == DockViewState.Float) {
              Window window = LayoutExtensions.FindAncestor<Window>(view);
              // Restore is enabled only when the window is maximized, and Maximize only when it is
              // not, so a floating view in a window always has exactly one of the two enabled.
              e.CanExecute = window != null && window.WindowState == WindowState.Maximized;
            }
          }
        )
      );
    }
  }
}
