using System;
using System.Windows;

namespace caltevia.Common.WPF.MVVM.Behaviors
{
    /// <summary>
    /// A view attaches behaviours to an element through the attached property Behavior.Behaviors.
    /// Behaviours are Freezables in a Freezable collection, so they take the element as their
    /// inheritance context and their bindings see the element's DataContext.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        #region Attached property

        // Registered under another name than the getter's, so XAML goes through GetBehaviors,
        // which creates the collection, and adds its items there.
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Behavior),
                new PropertyMetadata(null, OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorCollection)element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ((BehaviorCollection)e.NewValue).Attach(element);
        }

        #endregion

        internal abstract void Attach(DependencyObject element);

        internal abstract void Detach();

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// The element this behaviour is attached to; still set while OnDetached runs.
        /// </summary>
        public T Parent { get; private set; }

        internal override void Attach(DependencyObject element)
        {
            Parent = (T)element;
            OnAttached(Parent);
        }

        internal override void Detach()
        {
            OnDetached();
            Parent = null;
        }

        protected virtual void OnAttached(T parent)
        {
        }

        protected virtual void OnDetached()
        {
        }
    }
}
