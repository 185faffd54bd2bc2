// Stand-in for Oculus Platform's Request and Request<T> (Oculus.Platform): the answer is already known, but it reaches the OnComplete callback on a later frame, as the platform service's would.
using System.Collections.Generic;
using UnityEngine;

namespace Oculus.Platform
{
	public class Request
	{
		internal readonly Message message;
		Message.Callback callback;

		internal Request(Message message)
		{
			this.message = message;
			RequestQueue.Enqueue(this);
		}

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

		internal Request(Message<T> message) : base(message) { }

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

	// Answers wait here until the start of the next frame.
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
			// requests made by these callbacks answer on the frame after
			Request[] ready = pending.ToArray();
			pending.Clear();
			for (int i = 0; i < ready.Length; i++)
				ready[i].Deliver();
		}
	}
}
