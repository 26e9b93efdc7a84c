/*
 * Stand-in for the MvvmFoundation.Wpf library (see ObservableObject.cs): messages by name between
 * view models and views that hold no reference to each other.
 */
using System;
using System.Collections.Generic;

namespace MvvmFoundation.Wpf
{
    public class Messenger
    {
        private readonly Dictionary<string, List<Delegate>> _callbacks = new Dictionary<string, List<Delegate>>();

        /// <summary>
        /// Calls the callback whenever the message is sent.
        /// </summary>
        public void Register(string message, Action callback) => Add(message, callback);

        /// <summary>
        /// Calls the callback with the message's parameter whenever the message is sent.
        /// </summary>
        public void Register<T>(string message, Action<T> callback) => Add(message, callback);

        public void NotifyColleagues(string message) => NotifyColleagues(message, null);

        /// <summary>
        /// Sends the message to every callback registered for it, in the order of registration.
        /// </summary>
        public void NotifyColleagues(string message, object parameter)
        {
            List<Delegate> callbacks;
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue(message, out callbacks))
                    return;
                callbacks = new List<Delegate>(callbacks);
            }
            foreach (Delegate callback in callbacks)
            {
                if (callback is Action action)
                    action();
                else
                    callback.DynamicInvoke(parameter);
            }
        }

        private void Add(string message, Delegate callback)
        {
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue(message, out List<Delegate> list))
                    _callbacks[message] = list = new List<Delegate>();
                list.Add(callback);
            }
        }
    }
}
