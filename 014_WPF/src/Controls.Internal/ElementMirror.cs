/*
 * Holds an ordered list of UI elements and copies every insertion and removal into any number of
 * registered targets, each keyed by an integer id. A target is any list-backed items source, and a
 * panel's Children collection can be wrapped as one. Subclasses can supply a different element per
 * target through CreateMirrorElement. They can also react through OnMirrorRemoving before an
 * element leaves a target, and through OnTargetChanged after each change to a target. The class
 * works as the indexed sink that receives position-based inserts and removals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;

namespace Controls.Internal
{
    [Obfuscation( Feature = "rename", Exclude = false, ApplyToMembers = true)]
    internal class ElementMirror<T> : IIndexedCollection<T> where T : System.Windows.UIElement
    {
        private List<T> items = new List<T>();
        private List<IItemsSource> targets = new List<IItemsSource>();
        private List<int> targetIds = new List<int>();
        public ElementMirror()
        {
        }
        public void AddPanelTarget(int id, Panel panel)
        {
            AddTarget(id, new PanelTarget(panel));
        }
        /// <summary>
        /// A duplicate id is ignored, even if a different target is passed. A new target is filled
        /// with mirrors of all current items before OnTargetChanged fires.
        /// </summary>
        public void AddTarget(int id, IItemsSource target)
        {
            for (int i = 0; i < targetIds.Count; i++ )
            {
                if (targetIds[i] == id) return;
            }
            targetIds.Add(id);
            targets.Add(target);
            for (int i = 0; i < items.Count; i++)
            {
                UIElement uIElement = CreateMirrorElement(id, items[i]);
                target.Items.Add(uIElement);
            }
            OnTargetChanged(id, target);
        }
        public void RemoveTarget(int id)
        {
            int num = targetIds.IndexOf(id);
            if (num >= 0)
            {
                IItemsSource target = targets[num];
                // Calls the removal hook for every element and empties the target before
                // unregistering it, so a subclass can release per-target resources.
                ReleaseTargetElements(id, target);
                targets.RemoveAt(num);
                targetIds.RemoveAt(num);
                OnTargetChanged(id, target);
            }
        }
        public void ClearTargets()
        {
            for (int i = 0; i < targets.Count; i++)
            {
                int id = targetIds[i];
                IItemsSource target = this.targets[i];
                ReleaseTargetElements(id, target);
                OnTargetChanged(id, target);
            }
            targets.Clear();
            targetIds.Clear();
        }
        /// <summary>
        /// Calls OnMirrorRemoving for each element while it is still in the target, and only then
        /// clears the list.
        /// </summary>
        private void ReleaseTargetElements(int id, IItemsSource target)
        {
            System.Collections.IEnumerator enumerator = target.Items.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    UIElement element = (UIElement)enumerator.Current;
                   
                    OnMirrorRemoving(id, element);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            target.Items.Clear();
        }
        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }
        /// <summary>
        /// Empties the items and every target but keeps the targets registered, so later inserts
        /// still reach them.
        /// </summary>
        public void Clear()
        {
            items.Clear();
            for (int i = 0; i < targets.Count; i++)
            {
                ReleaseTargetElements(targetIds[i], targets[i]);
                OnTargetChanged(targetIds[i], targets[i]);
            }
        }
        protected virtual UIElement CreateMirrorElement(int id, object item)
        {
            // By default every target receives the original element itself.
            return (T)item;
        }
        protected virtual void OnMirrorRemoving(int id, UIElement element)
        {
        }
        /// <summary>
        /// Inserts rather than overwrites. The item goes into the list and into every target at the
        /// same index, so all the lists stay aligned position by position.
        /// </summary>
        public void SetItem(int index, object item)
        {
            T element = (T)item;
            items.Insert(index, element);
            for (int i = 0; i < targets.Count; i++)
            {
                UIElement uIElement = CreateMirrorElement(targetIds[i], element);
                targets[i].Items.Insert(index, uIElement);
                OnTargetChanged(targetIds[i], targets[i]);
            }
        }
        public void RemoveItem(int index)
        {
            items.RemoveAt(index);
            for (int i = 0; i < targets.Count; i++)
            {
                // The hook sees the target's element at the index before it is removed from that
                // target.
                OnMirrorRemoving(targetIds[i], (UIElement)targets[i].Items[index]);
                targets[i].Items.RemoveAt(index);
                OnTargetChanged(targetIds[i], targets[i]);
            }
        }
        protected virtual void OnTargetChanged(int id, IItemsSource target)
        {
        }
        private class PanelTarget : IItemsSource
        {
            private Panel panel;
            public PanelTarget(Panel panel)
            {
                this.panel = panel;
            }
            System.Collections.IList IItemsSource.Items
            {
                get
                {
                    return panel.Children;
                }
            }
        }
    }

}
