// Stand-in for Caliburn.Micro 3.x: conductors, screens that activate, deactivate and close the
// screens they hold together with their own lifecycle.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Caliburn.Micro
{
    /// <summary>
    /// What Screen.TryClose needs of the conductor that holds it.
    /// </summary>
    internal interface IConductor
    {
        void CloseItem(object item);
    }

    public abstract class ConductorBase<T> : Screen, IConductor where T : class
    {
        public abstract void ActivateItem(T item);

        public abstract void DeactivateItem(T item, bool close);

        void IConductor.CloseItem(object item)
        {
            DeactivateItem((T)item, true);
        }

        /// <summary>
        /// Makes this conductor the item's parent.
        /// </summary>
        protected virtual T EnsureItem(T newItem)
        {
            if (newItem is Screen screen && screen.Parent != this)
            {
                screen.Parent = this;
            }
            return newItem;
        }

        protected static void Activate(T item)
        {
            (item as IScreen)?.Activate();
        }

        protected static void Deactivate(T item, bool close)
        {
            (item as IScreen)?.Deactivate(close);
        }

        /// <summary>
        /// Asks each item in turn whether it may close; the callback gets true when all may.
        /// </summary>
        protected static void CanCloseAll(IList<T> items, Action<bool> callback, int index = 0)
        {
            // Stops at the first item that refuses and never asks the rest; CM's default close
            // strategy asks every item and passes on which ones agreed.
            if (index == items.Count)
            {
                callback(true);
            }
            else if (items[index] is IScreen screen)
            {
                screen.CanClose(canClose =>
                {
                    if (canClose)
                    {
                        CanCloseAll(items, callback, index + 1);
                    }
                    else
                    {
                        callback(false);
                    }
                });
            }
            else
            {
                CanCloseAll(items, callback, index + 1);
            }
        }

        /// <summary>
        /// Keeps the parent of the items in a collection pointing at this conductor.
        /// </summary>
        protected BindableCollection<T> CreateItems()
        {
            var items = new BindableCollection<T>();
            items.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
                {
                    // Only removed screens whose parent is this conductor lose it; CM clears the
                    // parent of every removed child.
                    foreach (var screen in e.OldItems.OfType<Screen>().Where(x => x.Parent == this))
                    {
                        screen.Parent = null;
                    }
                }
                foreach (var item in e.Action == NotifyCollectionChangedAction.Reset ? items : e.NewItems?.Cast<T>() ?? Enumerable.Empty<T>())
                {
                    EnsureItem(item);
                }
            };
            return items;
        }
    }

    public abstract class ConductorBaseWithActiveItem<T> : ConductorBase<T> where T : class
    {
        private T activeItem;

        public T ActiveItem
        {
            get => activeItem;
            set => ActivateItem(value);
        }

        /// <summary>
        /// Deactivates (or closes) the current item and makes the new one current, activating it when
        /// this conductor is active.
        /// </summary>
        protected virtual void ChangeActiveItem(T newItem, bool closePrevious)
        {
            Deactivate(activeItem, closePrevious);
            newItem = EnsureItem(newItem);
            if (IsActive)
            {
                Activate(newItem);
            }
            activeItem = newItem;
            // CM raises ActivationProcessed after this step; this stub has no such event, so no
            // listener learns that the change went through.
            NotifyOfPropertyChange(nameof(ActiveItem));
        }

        protected override void OnActivate()
        {
            Activate(ActiveItem);
        }

        protected override void OnDeactivate(bool close)
        {
            Deactivate(ActiveItem, close);
        }
    }

    /// <summary>
    /// Holds one item at a time.
    /// </summary>
    public class Conductor<T> : ConductorBaseWithActiveItem<T> where T : class
    {
        public override void ActivateItem(T item)
        {
            if (item != null && item.Equals(ActiveItem))
            {
                if (IsActive)
                {
                    Activate(item);
                }
                return;
            }
            // A refusal simply drops the request here; CM also raises ActivationProcessed with a
            // failed result.
            CanCloseAll(ActiveItem == null ? new T[0] : new[] { ActiveItem }, canClose =>
            {
                if (canClose)
                {
                    ChangeActiveItem(item, true);
                }
            });
        }

        public override void DeactivateItem(T item, bool close)
        {
            if (item == null || !item.Equals(ActiveItem))
            {
                return;
            }
            CanCloseAll(new[] { item }, canClose =>
            {
                if (canClose)
                {
                    ChangeActiveItem(default, close);
                }
            });
        }

        public override void CanClose(Action<bool> callback)
        {
            CanCloseAll(ActiveItem == null ? new T[0] : new[] { ActiveItem }, callback);
        }

        public class Collection
        {
            /// <summary>
            /// Holds many items, all active while the conductor is.
            /// </summary>
            public class AllActive : ConductorBase<T>
            {
                private readonly BindableCollection<T> items;

                public AllActive()
                {
                    items = CreateItems();
                }

                public IObservableCollection<T> Items => items;

                public override void ActivateItem(T item)
                {
                    if (item == null)
                    {
                        return;
                    }
                    item = EnsureItem(item);
                    if (IsActive)
                    {
                        // Unlike CM, no ActivationProcessed event follows, whether or not the
                        // conductor is active.
                        Activate(item);
                    }
                }

                /// <summary>
                /// Deactivates the item without closing it; it stays in Items.
                /// </summary>
                public void DeactivateItem(T item)
                {
                    DeactivateItem(item, false);
                }

                /// <summary>
                /// Deactivates the item; closing it (when it agrees) also removes it from Items.
                /// </summary>
                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                    {
                        return;
                    }
                    if (!close)
                    {
                        Deactivate(item, false);
                        return;
                    }
                    CanCloseAll(new[] { item }, canClose =>
                    {
                        if (canClose)
                        {
                            Deactivate(item, true);
                            items.Remove(item);
                        }
                    });
                }

                public override void CanClose(Action<bool> callback)
                {
                    // When any item refuses, nothing closes; CM's collection conductors still
                    // deactivate and remove the items that agreed before answering false.
                    CanCloseAll(items.ToList(), callback);
                }

                protected override T EnsureItem(T newItem)
                {
                    var index = items.IndexOf(newItem);
                    if (index == -1)
                    {
                        items.Add(newItem);
                    }
                    else
                    {
                        newItem = items[index];
                    }
                    return base.EnsureItem(newItem);
                }

                protected override void OnActivate()
                {
                    foreach (var item in items.ToList())
                    {
                        Activate(item);
                    }
                }

                protected override void OnDeactivate(bool close)
                {
                    foreach (var item in items.ToList())
                    {
                        Deactivate(item, close);
                    }
                    if (close)
                    {
                        items.Clear();
                    }
                }
            }

            /// <summary>
            /// Holds many items, one of them active.
            /// </summary>
            public class OneActive : ConductorBaseWithActiveItem<T>
            {
                private readonly BindableCollection<T> items;

                public OneActive()
                {
                    items = CreateItems();
                }

                public IObservableCollection<T> Items => items;

                public override void ActivateItem(T item)
                {
                    if (item != null && item.Equals(ActiveItem))
                    {
                        if (IsActive)
                        {
                            Activate(item);
                        }
                        return;
                    }
                    ChangeActiveItem(item, false);
                }

                /// <summary>
                /// Deactivates the item; closing it (when it agrees) removes it from Items and, when
                /// it was the active one, activates a neighbour.
                /// </summary>
                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                    {
                        return;
                    }
                    if (!close)
                    {
                        Deactivate(item, false);
                        return;
                    }
                    CanCloseAll(new[] { item }, canClose =>
                    {
                        if (!canClose)
                        {
                            return;
                        }
                        if (item.Equals(ActiveItem))
                        {
                            ChangeActiveItem(NextItem(items.IndexOf(item)), true);
                        }
                        else
                        {
                            Deactivate(item, true);
                        }
                        items.Remove(item);
                    });
                }

                public override void CanClose(Action<bool> callback)
                {
                    // As in AllActive, a refusal leaves every item open here, unlike CM, which
                    // closes the items that agreed.
                    CanCloseAll(items.ToList(), callback);
                }

                /// <summary>
                /// The item to activate when the one at the index goes: the one before it, else the
                /// one after it.
                /// </summary>
                private T NextItem(int index)
                {
                    if (index > 0)
                    {
                        return items[index - 1];
                    }
                    return items.Count > 1 ? items[1] : null;
                }

                protected override T EnsureItem(T newItem)
                {
                    if (newItem == null)
                    {
                        newItem = NextItem(ActiveItem != null ? items.IndexOf(ActiveItem) : 0);
                    }
                    else
                    {
                        var index = items.IndexOf(newItem);
                        if (index == -1)
                        {
                            items.Add(newItem);
                        }
                        else
                        {
                            newItem = items[index];
                        }
                    }
                    return base.EnsureItem(newItem);
                }

                protected override void OnDeactivate(bool close)
                {
                    if (!close)
                    {
                        Deactivate(ActiveItem, false);
                        return;
                    }
                    foreach (var item in items.ToList())
                    {
                        Deactivate(item, true);
                    }
                    items.Clear();
                }
            }
        }
    }
}
