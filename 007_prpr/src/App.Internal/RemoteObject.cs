/*
 * Wraps a remote object reached through the channel inherited from BrowserObject; each public
 * method starts a request with CreateRequest and a MessageKind, writes its arguments in a fixed
 * order, and sends it with GetChannel().Send(…, true). Getters read one value from the reply
 * reader and fall back to a default when Send returns null, while setters ignore any reply.
 * GetChild builds a new RemoteObject from the reply and links it to the object that made it
 * through parent. Before sending, GetChild walks that chain up to its root.
 */
using VELTELIX.WebBrowser;
namespace App.Internal {
internal class RemoteObject : BrowserObject {
    /// <summary>
    /// Null for objects made by the constructor; GetChild sets it on each child it creates, so
    /// following parent links ends at a root whose parent is null.
    /// </summary>
    private RemoteObject parent;

    public RemoteObject() {
    }

    public  void  Reset () {MessageWriter __param;
        __param = CreateRequest (MessageKind.Reset);
        GetChannel().Send(__param, true);
    }

    public int GetLength() {MessageWriter __param;
        __param = CreateRequest (MessageKind.GetLength);
        MessageReader __result = GetChannel().Send(__param, true);
        // A null reply yields 0, which callers cannot tell apart from a real length of zero.
        if (__result!=null) {
            return __result.ReadInt32();
        }
        return 0;
    }

    public  void  SetIndex(int index) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetIndex);
        __param.WriteInt32(index);
        GetChannel().Send(__param, true);
    }

    public  void  SetTextRange(int id, int value, string text) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetTextRange);
        __param.WriteInt32(id);
        __param.WriteInt32(value);
        __param.WriteString(text, false);
        GetChannel().Send(__param, true);
    }

    public  void  SetCaption(int id, int value, string text) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetCaption);
        __param.WriteInt32(id);
        __param.WriteInt32(value);
        __param.WriteString(text, false);
        GetChannel().Send(__param, true);
    }

    /// <summary>
    /// Flags are written before the text, not in parameter order; the payload is id, value, flags,
    /// text, and that order is what the other end reads.
    /// </summary>
    public  void  SetTextWithFlags(int id, int value, string text, int flags) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetTextWithFlags);
        __param.WriteInt32(id);
        __param.WriteInt32(value);
        __param.WriteInt32(flags);
        __param.WriteString(text, false);
        GetChannel().Send(__param, true);
    }

    public  void  SetLabel(int id, int value, string text) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetLabel);
        __param.WriteInt32(id);
        __param.WriteInt32(value);
        __param.WriteString(text, false);
        GetChannel().Send(__param, true);
    }

    public  ConnectionState GetStatus(int id) {MessageWriter __param;
        __param = CreateRequest (MessageKind.GetStatus);
        __param.WriteInt32(id);
        MessageReader __result = GetChannel().Send(__param, true);
        if (__result!=null) {
            // The integer is cast straight to ConnectionState with no range check, so a value with
            // no named member passes through unchanged.
            return (ConnectionState)__result.ReadInt32();
        }
        // With no reply the status falls back to ConnectionState.None.
        return ConnectionState.None;
    }

    public  RemoteObject GetChild(int id) {MessageWriter __param;
        __param = CreateRequest (MessageKind.GetChild);
        __param.WriteInt32(id);
        // For a grandchild the walk goes grandchild, child, then the object with no parent, and
        // that root's PrepareRequest is applied to the request.
        RemoteObject root = this;
        while (root.parent!=null) {
            root = root.parent;
        }
        root.PrepareRequest(__param);
        MessageReader __result = GetChannel().Send(__param, true);
        if (__result!=null) {
            RemoteObject child;
            // The child is keyed by a RequestKey read from the reply, so it shares this object's
            // channel.
            child = BrowserObject.CreateObject<RemoteObject>(GetChannel(), new RequestKey(__result), null);
            // Parent is this object, not the root, so a later GetChild on the child walks back
            // through this object to reach the same root.
            child.parent = this;
            return child;
        }
        // Returns null when no reply arrives, so callers must check before using the child.
        return null;
    }

    public  void  Select(int id) {MessageWriter __param;
        __param = CreateRequest (MessageKind.Select);
        __param.WriteInt32(id);
        GetChannel().Send(__param, true);
    }

    public int GetIndex(int id) {MessageWriter __param;
        __param = CreateRequest (MessageKind.GetIndex);
        __param.WriteInt32(id);
        MessageReader __result = GetChannel().Send(__param, true);
        if (__result!=null) {
            return __result.ReadInt32();
        }
        return 0;
    }

    public  void  SetPosition(int id, int value) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetPosition);
        __param.WriteInt32(id);
        __param.WriteInt32(value);
        GetChannel().Send(__param, true);
    }

    public string GetName(int id) {MessageWriter __param;
        __param = CreateRequest (MessageKind.GetName);
        __param.WriteInt32(id);
        MessageReader __result = GetChannel().Send(__param, true);
        if (__result!=null) {
            return __result.ReadString();
        }
        // With no reply the name falls back to an empty string.
        return string.Empty;
    }

    public  void  SetTitle(int id, string text) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetTitle);
        __param.WriteInt32(id);
        __param.WriteString(text, false);
        GetChannel().Send(__param, true);
    }

    public int GetWidth(int id) {MessageWriter __param;
        __param = CreateRequest (MessageKind.GetWidth);
        __param.WriteInt32(id);
        MessageReader __result = GetChannel().Send(__param, true);
        if (__result!=null) {
            return __result.ReadInt32();
        }
        return 0;
    }

    public  void  SetSize(int id, int value) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetSize);
        __param.WriteInt32(id);
        __param.WriteInt32(value);
        GetChannel().Send(__param, true);
    }

    public bool IsEnabled(int id) {MessageWriter __param;
        __param = CreateRequest (MessageKind.IsEnabled);
        __param.WriteInt32(id);
        MessageReader __result = GetChannel().Send(__param, true);
        // A missing reply counts as enabled: null makes the expression true without reading
        // anything.
        return (__result==null) || __result.ReadBoolean();
    }

    public  void  SetEnabled(int id, bool value) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetEnabled);
        __param.WriteInt32(id);
        __param.WriteBoolean(value);
        GetChannel().Send(__param, true);
    }

    public bool IsVisible(int id) {MessageWriter __param;
        __param = CreateRequest (MessageKind.IsVisible);
        __param.WriteInt32(id);
        MessageReader __result = GetChannel().Send(__param, true);
        // As with IsEnabled, a missing reply reports visible.
        return (__result==null) || __result.ReadBoolean();
    }

    public  void  SetVisible(int id, bool value) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetVisible);
        __param.WriteInt32(id);
        __param.WriteBoolean(value);
        GetChannel().Send(__param, true);
    }

    public bool IsActive(int id) {MessageWriter __param;
        __param = CreateRequest (MessageKind.IsActive);
        __param.WriteInt32(id);
        MessageReader __result = GetChannel().Send(__param, true);
        // Unlike the two checks above, a missing reply counts as inactive, because && stops at the
        // null test.
        return (__result!=null) && __result.ReadBoolean();
    }

    public  void  SetActive(int id, bool value) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetActive);
        __param.WriteInt32(id);
        __param.WriteBoolean(value);
        GetChannel().Send(__param, true);
    }

    public  void  SetShortcut(int id, VELTELIX.WebBrowser.Shortcut shortcut) {MessageWriter __param;
        __param = CreateRequest (MessageKind.SetShortcut);
        __param.WriteInt32(id);
        // A null shortcut and one whose KeyCode is 0 both send a lone 0 with no modifier fields.
        // For example, Ctrl+S sends the key code followed by false, true, false, in shift, ctrl,
        // alt order.
        if ((shortcut==null) || (((int)shortcut.KeyCode)==0)) {
            __param.WriteInt32(0);
        }
        else {
            __param.WriteInt32 ((int)shortcut.KeyCode);
            __param.WriteBoolean(shortcut.ShiftDown);
            __param.WriteBoolean(shortcut.CtrlDown);
            __param.WriteBoolean(shortcut.AltDown);
        }
        GetChannel().Send(__param, true);
    }

}
}
