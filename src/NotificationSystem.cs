using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Publish/subscriber system using reflection, making the model really usable for large projects, avoiding heavy C# event handling
/// </summary>
public static class NotificationSystem {

	/// <summary>
	/// Called with the value returned by a handler, when it returns one
	/// </summary>
	public static Action<object, object> HandlerResultProcessing = (target, result) => { };

	/// <summary>
	/// Dictionary to store all subscribers based on active class types
	/// </summary>
	private static readonly Dictionary<Type, List<WeakNotificationHandler>> _handlers = new Dictionary<Type, List<WeakNotificationHandler>> ();

	/// <summary>
	/// Method used to subscribe to the event system
	/// </summary>
	/// <param name="subscriber">The object to subscribe (will handle all HandleEvent method</param>
	public static void Subscribe(object subscriber) 
	{
		// Every public method named HandleEvent is registered, keyed by the type of its first
		// parameter. Subscribing the same object twice delivers each event to it twice.
		if (subscriber == null) {
			throw new ArgumentNullException("subscriber");
		}
		
		lock (_handlers) {
			foreach (var method in subscriber.GetType().GetMethods())
			{
				if (method.Name == "HandleEvent")
				{
					var messageType = method.GetParameters()[0].ParameterType;

					List<WeakNotificationHandler> list = null;
					if (!_handlers.ContainsKey(messageType)) {
						list = new List<WeakNotificationHandler>();
						_handlers.Add(messageType, list);
					} else {
						list = _handlers [messageType];
					}

					list.Add (new WeakNotificationHandler(subscriber, method, false));
				}
			}
		}
	}
	
	/// <summary>
	/// Method used to send an event
	/// </summary>
	/// <param name="message">Event sent</param>
	public static void Publish(object message) 
	{
		if (message == null) {
			throw new ArgumentNullException("message");
		}
		
		Type messageType = message.GetType();
		
		// Handlers run from last to first over a copy of the list, so a handler that has died can
		// be removed while iterating, even by a handler that publishes again.
		if (_handlers.TryGetValue (messageType, out List<WeakNotificationHandler> list))
		{
			lock (_handlers)
			{
				WeakNotificationHandler[] handlers = list.ToArray ();
				for (int i = handlers.Length - 1; i >= 0; --i) {
					WeakNotificationHandler handler = handlers [i];	
					if (!handler.Handle(message)) {
						list.Remove(handler);
					}
				}
			}
		}
	}

	/// <summary>
	/// Weak notification handler used to notify subscriber with event send
	/// </summary>
	private class WeakNotificationHandler
	{
		private readonly WeakReference _weakReference;
		private readonly MethodInfo _method;

		public WeakNotificationHandler(object handler, MethodInfo method, bool anyMessage)
		{
			this._weakReference = new WeakReference(handler);
			this._method = method;
		}

		public bool Handle(object message)
		{
			var target = this._weakReference.Target;
			// Equals(null) catches Unity objects that have been destroyed but not yet collected,
			// so they get dropped.
			if (target == null || target.Equals(null)) {
				return false;
			}

			// Handlers run while the lock is held; publishing again from inside a handler works,
			// because the lock can be re-entered on the same thread.
			object result = _method.Invoke(target, new object[] { message });
			if (result != null) {
				HandlerResultProcessing(target, result);
			}
			return true;
		}
	}

}
