/*
 * Holds an element's behaviours and keeps them attached. Attach binds every behaviour already
 * present once the element is known. After that, additions and removals are attached or detached
 * through the collection's change event.
 */
using System.Collections.Specialized;
using System.Windows;

namespace caltevia.Common.WPF.MVVM.Behaviors
{
    /// <summary>
    /// The behaviours of one element: added ones are attached to it, removed ones detached.
    /// </summary>
    public class BehaviorCollection : FreezableCollection<Behavior>
    {
        private DependencyObject _element;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject element)
        {
            _element = element;
            foreach (var behavior in this)
                behavior.Attach(element);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Before Attach, changes only alter the list; Attach later attaches whatever is in it
            // then.
            if (_element == null)
                return;
            if (e.OldItems != null)
                foreach (Behavior behavior in e.OldItems)
                    behavior.Detach();
            if (e.NewItems != null)
                foreach (Behavior behavior in e.NewItems)
                    behavior.Attach(_element);
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance of this same type.
            return new BehaviorCollection();
        }
    }
}
