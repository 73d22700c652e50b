using System;
using System.Collections.Generic;
namespace Host.Internal
{
    internal class EventDispatcher:IClearNotifier
    {
        EngineHost _engine;
        
        Dictionary<int, ThreadState> _ThreadID2Controller = new Dictionary<int, ThreadState>();
        Dictionary<int, ThreadState> _MessageID2Controller = new Dictionary<int, ThreadState>();

        public EventDispatcher(EngineHost engine)
        {
            _engine = engine;
        }

        private ThreadState GetController()
        {
            ThreadState c = null;
            int threadid = System.Threading.Thread.CurrentThread.ManagedThreadId;
            lock (_ThreadID2Controller)
            {
                if (_ThreadID2Controller.TryGetValue(threadid, out c)) return c;
                c = new ThreadState();
                _ThreadID2Controller[threadid] = c;
            }
            return c;
        }
        bool IClearNotifier.IsAllClear
        {
            get
            {
                var c = this.GetController();
                lock (c)
                {
                    return c.CurrentReadyFlags == OptionFlags.None;
                }
            }
        }

        event EventHandler IClearNotifier.AllClear
        {
            add
            {
                var c = this.GetController();
                c.AllClear += value;
            }

            remove
            {
                var c = this.GetController();
                c.AllClear -= value;
            }
        }

        public void Subscribe(RecordEnvelope a)
        {
            if (_engine.IsClosing == true) return;
            ThreadState c = this.GetController();
            lock (this)
            {
                if (_MessageID2Controller.ContainsKey(a.Key))
                    return;
                _MessageID2Controller[a.Key] = c;
            }
            c.Add(a);
        }

        public bool TrySubscribe(TypedRecordHandle a)
        {
            ThreadState c = this.GetController();
            bool b = c.TryAdd(a);
            if (b)
            {
                lock (this)
                {
                    _MessageID2Controller[a.Key] = c;
                }
            }
            return b;
        }

        public void Unsubscribe(int messageid)
        {
            var c = default(ThreadState);
            lock (this)
            {
                if (_MessageID2Controller.TryGetValue(messageid, out c))
                {
                    _MessageID2Controller.Remove(messageid);
                }
            }
            if(c != null)
            {
                c.Remove(messageid);
            }
        }

        class ThreadState
        {
            public OptionFlags CurrentReadyFlags
            {
                get { return _readyFlags; }
                private set { _readyFlags = value; }
            }

            OptionFlags _readyFlags = OptionFlags.None;

            List<RecordEnvelope> _envelopes;
            List<OptionFlags> _envelopeMasks;
            List<TypedRecordHandle> _handles;
            List<OptionFlags> _handleMasks;

            //called when all ipc has been handled
            public System.EventHandler AllClear;

            public void Add(RecordEnvelope message)
            {
                var mask = GetMask(message.Kind);
                lock (this)
                {
                    if (_envelopes == null)
                    {
                        _envelopes = new List<RecordEnvelope>();
                        _envelopeMasks = new List<OptionFlags>(); 
                    }
                    _envelopes.Add(message);
                    _envelopeMasks.Add(mask);
                    Recalculate();
                }
            }

            public bool TryAdd(TypedRecordHandle message)
            {
                var mask = GetMask(message.Kind);
                if (!NoConflict(mask, OptionFlags.Bit0) ||
                    !NoConflict(mask, OptionFlags.Bit1) ||
                    !NoConflict(mask, OptionFlags.Bit2)) return false;
                lock (this)
                {
                    if (_handles == null)
                    {
                        _handles = new List<TypedRecordHandle>();
                        _handleMasks = new List<OptionFlags>();
                    }
                    _handles.Add(message);
                    _handleMasks.Add(mask);
                    Recalculate();
                }
                return true;
            }

            bool NoConflict(OptionFlags a,OptionFlags b)
            {
                return (a & b) == 0 || (CurrentReadyFlags & b) == 0;
            }

            public void Remove(int a)
            {
                bool changed = false;
                bool ac = false;
                lock (this)
                {
                    if (_envelopes != null)
                    {
                        for (int i = 0; i < _envelopes.Count; i++)
                        {
                            var m = _envelopes[i];
                            if (m.Key == a)
                            {
                                _envelopes.RemoveAt(i);
                                _envelopeMasks.RemoveAt(i);
                                changed = true;
                            }
                        }
                    }
                    if(!changed){
                        if (_handles != null)
                        {
                            for (int i = 0; i < _handles.Count; i++)
                            {
                                var m = _handles[i];
                                if (m.Key == a)
                                {
                                    _handles.RemoveAt(i);
                                    _handleMasks.RemoveAt(i);
                                    changed = true;
                                }
                            }
                        }
                    }
                    if (changed)
                    {
                        ac = Recalculate();
                    }
                }
                if (ac)
                {
                    if (this.AllClear != null)
                    {
                        this.AllClear(this, null);
                    }
                }
            }

            static OptionFlags GetMask(ObjectKind type)
            {
                int a = (int)type;
                if (a >= 1000 && a < 1023) return OptionFlags.Bit2;
                switch (type)
                {
                    case ObjectKind.Kind55:
                    case ObjectKind.Kind11:
                        return OptionFlags.Bit1 | OptionFlags.Bit2;
                    case ObjectKind.Kind33:
                    case ObjectKind.Kind66:
                    case ObjectKind.Kind142:
                    case ObjectKind.Kind143:
                        return OptionFlags.Bit0;
                    case ObjectKind.Kind145:
                    case ObjectKind.Kind19:
                    case ObjectKind.Kind20:
                    case ObjectKind.Kind17:
                    case ObjectKind.Kind28:
                    case ObjectKind.Kind27:
                    case ObjectKind.Kind48:
                    case ObjectKind.Kind47:
                    case ObjectKind.Kind57:
                    case ObjectKind.Kind74:
                    case ObjectKind.Kind69:
                    case ObjectKind.Kind84:
                    case ObjectKind.Kind83:
                        return OptionFlags.Bit1;
                    case ObjectKind.Kind0:
                    case ObjectKind.Kind25:
                    case ObjectKind.Kind49:
                    case ObjectKind.Kind147:
                        return OptionFlags.Bit2;
                    case ObjectKind.Kind35:
                    case ObjectKind.Kind38:
                    case ObjectKind.Kind44:
                    case ObjectKind.Kind45:
                    case ObjectKind.Kind46:
                    case ObjectKind.Kind60:
                    case ObjectKind.Kind65:
                    case ObjectKind.Kind67:
                    case ObjectKind.Kind68:
                    case ObjectKind.Kind77:
                    case ObjectKind.Kind79:
                    case ObjectKind.Kind78:
                    case ObjectKind.Kind98:
                    case ObjectKind.Kind112:
                    case ObjectKind.Kind113:
                        return OptionFlags.Bit0 | OptionFlags.Bit1;
                    default:
                        return OptionFlags.None;
                }
            }

            bool Recalculate()
            {
                var origin = CurrentReadyFlags;
                OptionFlags a = OptionFlags.None;
                Accumulate(ref a,_envelopeMasks);
                Accumulate(ref a, _handleMasks);
                CurrentReadyFlags = a;
                return origin!=OptionFlags.None && a == OptionFlags.None;
            }

            void Accumulate(ref OptionFlags a,List<OptionFlags> b)
            {
                if(b!= null)
                {
                    foreach(var x in b)
                    {
                        a = a | x;
                    }
                }
            }
        }
    }
}
