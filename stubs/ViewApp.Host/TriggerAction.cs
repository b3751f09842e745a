// Stand-in for the interactivity library's TriggerAction: an action attached to an element that a
// trigger invokes.
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            this.AssociatedObject = associatedObject;
        }

        public void CallInvoke(object parameter)
        {
            this.Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }
}
