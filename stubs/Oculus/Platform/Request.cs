// Stand-in for Oculus Platform's Request and Request<T> (Oculus.Platform): the answer is already known, but it reaches the OnComplete callback on a later frame, as the platform service's would: a second of game time later for what asks the service, the next frame for what is local (Core).
using System.Collections.Generic;
using UnityEngine;

namespace Oculus.Platform
{
	public class Request
	{
		internal readonly Message message;
		Message.Callback callback;

		internal float due;

		internal Request(Message message, bool local = false)
		{
			this.message = message;
			due = Time.unscaledTime + (local ? 0f : ServiceRoundTrip);
			RequestQueue.Enqueue(this);
		}

		const float ServiceRoundTrip = 1f;

		public Request OnComplete(Message.Callback callback)
		{
			this.callback = callback;
			return this;
		}

		internal virtual void Deliver()
		{
			if (callback != null)
				callback(message);
		}
	}

	public class Request<T> : Request
	{
		Message<T>.Callback callback;

		internal Request(Message<T> message, bool local = false) : base(message, local) { }

		public Request<T> OnComplete(Message<T>.Callback callback)
		{
			this.callback = callback;
			return this;
		}

		internal override void Deliver()
		{
			if (callback != null)
				callback((Message<T>)message);
		}
	}

	// Answers wait here until the start of the frame they are due.
	internal static class RequestQueue
	{
		static readonly List<Request> pending = new List<Request>();
		static bool hooked;

		internal static void Enqueue(Request request)
		{
			if (!hooked)
			{
				hooked = true;
				EngineLoop.onFrameStart += Dispatch;
			}
			pending.Add(request);
		}

		static void Dispatch()
		{
			if (pending.Count == 0)
				return;
			// requests made by these callbacks answer on a frame after
			List<Request> ready = pending.FindAll(r => r.due <= Time.unscaledTime);
			pending.RemoveAll(r => r.due <= Time.unscaledTime);
			for (int i = 0; i < ready.Count; i++)
				ready[i].Deliver();
		}
	}
}
