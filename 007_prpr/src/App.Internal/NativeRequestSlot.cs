/*
 * Gives typed access to one request slot held by the engine. The object keeps only the engine
 * handle and slot id, and every property read or write goes to the engine's slot storage,
 * addressed by a SlotMember index.
 */
namespace App.Internal {
  internal class NativeRequestSlot {
    private EngineHandle engine;
    private long slotId;
    private NativeRequestSlot(EngineHandle engineHandle, long id) { engine = engineHandle; slotId = id; }
    public static App.Internal.NativeRequestSlot Create(EngineHandle engineHandle, long id) { return new App.Internal.NativeRequestSlot(engineHandle, id); }
    public VELTELIX.WebBrowser.Request PendingRequest {
      get { return engine.GetSlot<VELTELIX.WebBrowser.Request>(slotId, (int)SlotMember.Request); }
      set { engine.SetSlot(slotId, (int)SlotMember.Request, value); }
    }
    public int TaskId {
      get { return engine.GetSlot<int>(slotId, (int)SlotMember.TaskId); }
      set { engine.SetSlot(slotId, (int)SlotMember.TaskId, value); }
    }
    /// <summary>
    /// A task id of zero or less counts as no task and returns null without a lookup.
    /// </summary>
    public static VELTELIX.WebBrowser.NavigationTask FindNavigationTask(EngineHandle engineHandle, long id) {
      var slot = Create(engineHandle, id); int taskId = slot.TaskId;
      if (taskId > 0) return VELTELIX.WebBrowser.NavigationTask.FromId(taskId);
      return null;
    }
    enum SlotMember {
      Request = 0,
      TaskId = 1,
    }
  }
}
