using System;
using System.IO;
using System.Web.UI;

namespace App.Internal
{
    /// <summary>
    /// Slot-indexed property store behind the controls' properties. Slots run from the minimum index
    /// (inclusive) to the maximum index (exclusive); negative slots are server-side only, the slots from 0
    /// up are also sent to the client (see <see cref="Offset"/>). Once change tracking is on, only the slots
    /// set afterwards are written by <see cref="SaveState"/>, as in ASP.NET view state.
    /// </summary>
    public class SerializableStateBag
    {
        private readonly int min;
        private readonly object[] values;
        private readonly bool[] dirty;
        private bool trackChanges;

        public SerializableStateBag(int count) : this(0, count)
        {
        }

        public SerializableStateBag(int minIndex, int maxIndex)
        {
            if (maxIndex < minIndex)
                throw new ArgumentOutOfRangeException("maxIndex");
            min = minIndex;
            values = new object[maxIndex - minIndex];
            dirty = new bool[values.Length];
        }

        /// <summary>Gets the lowest slot index; the client-side array starts at -Offset.</summary>
        public int Offset
        {
            get { return min; }
        }

        public object this[int index]
        {
            get
            {
                int i = index - min;
                return i >= 0 && i < values.Length ? values[i] : null;
            }
            set
            {
                int i = index - min;
                if (i < 0 || i >= values.Length)
                    throw new ArgumentOutOfRangeException("index", index, "State slot out of range.");
                values[i] = value;
                if (trackChanges)
                    dirty[i] = true;
            }
        }

        public bool IsEmpty()
        {
            foreach (object value in values)
                if (value != null)
                    return false;
            return true;
        }

        /// <summary>Returns all slots in order, the slot of the minimum index first.</summary>
        public object[] GetValues()
        {
            return (object[])values.Clone();
        }

        public void SetTrackChanges(bool enabled)
        {
            trackChanges = enabled;
        }

        /// <summary>Marks every slot holding a value as changed, so it is saved.</summary>
        public void MarkAllDirty()
        {
            for (int i = 0; i < values.Length; i++)
                dirty[i] = values[i] != null;
        }

        public void SetInt(int index, int value, int defaultValue)
        {
            this[index] = value == defaultValue ? null : (object)value;
        }

        /// <summary>Sets an integer slot; Int32.MinValue (the unset value GetInt reads) clears it.</summary>
        public void SetInt(int index, int value)
        {
            SetInt(index, value, int.MinValue);
        }

        public void SetString(int index, string value, string defaultValue)
        {
            this[index] = value == defaultValue ? null : value;
        }

        public void SetOrClear(int index, object value, object defaultValue)
        {
            this[index] = object.Equals(value, defaultValue) ? null : value;
        }

        public void SetOrClear<T>(int index, T value, T defaultValue)
        {
            this[index] = object.Equals(value, defaultValue) ? null : (object)value;
        }

        public void SetOrClear<T>(int index, T value)
        {
            SetOrClear<T>(index, value, default(T));
        }

        /// <summary>Writes the changed slots (all slots when change tracking is off) to a string; null when there is nothing to save.</summary>
        public string SaveState()
        {
            System.Collections.ArrayList indices = new System.Collections.ArrayList();
            System.Collections.ArrayList saved = new System.Collections.ArrayList();
            for (int i = 0; i < values.Length; i++)
            {
                // a slot holding a part (IPartProvider: a group, a style, a collection ...) only points the client
                // script at it; the part's own state is saved by its StateNode (StateNode.SaveState children)
                if ((trackChanges ? dirty[i] : values[i] != null) && !(values[i] is IPartProvider))
                {
                    indices.Add(i + min);
                    saved.Add(values[i]);
                }
            }
            if (indices.Count == 0)
                return null;
            StringWriter writer = new StringWriter();
            new LosFormatter().Serialize(writer, new Pair((int[])indices.ToArray(typeof(int)), saved.ToArray()));
            return writer.ToString();
        }

        /// <summary>Restores the slots written by <see cref="SaveState"/>.</summary>
        public void LoadState(string state)
        {
            if (string.IsNullOrEmpty(state))
                return;
            Pair pair = (Pair)new LosFormatter().Deserialize(state);
            int[] indices = (int[])pair.First;
            object[] saved = (object[])pair.Second;
            for (int i = 0; i < indices.Length; i++)
                this[indices[i]] = saved[i];
        }

        public static object GetValue(SerializableStateBag bag, int index)
        {
            return bag == null ? null : bag[index];
        }

        public static T GetValue<T>(SerializableStateBag bag, int index)
        {
            return GetValue<T>(bag, index, default(T));
        }

        public static T GetValue<T>(SerializableStateBag bag, int index, T defaultValue)
        {
            object value = GetValue(bag, index);
            return value == null ? defaultValue : (T)value;
        }

        /// <summary>Gets an integer slot; an unset slot reads as Int32.MinValue.</summary>
        public static int GetInt(SerializableStateBag bag, int index)
        {
            return GetInt(bag, index, int.MinValue);
        }

        public static int GetInt(SerializableStateBag bag, int index, int defaultValue)
        {
            object value = GetValue(bag, index);
            if (value == null)
                return defaultValue;
            if (value is bool)
                return (bool)value ? 1 : 0;
            return Convert.ToInt32(value);
        }

        public static string GetString(SerializableStateBag bag, int index)
        {
            return GetValue(bag, index) as string;
        }

        public static string GetString(SerializableStateBag bag, int index, string defaultValue)
        {
            string value = GetString(bag, index);
            return value == null ? defaultValue : value;
        }
    }
}
