// Stands in for Steamworks.NET's SteamAPI: the in-memory Steam client's answer queue. Answers are queued by
// SteamUserStats and handed to the registered Callback<T>s by RunCallbacks on a later frame, as Steam's
// answers arrive some time after the request.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		private struct PendingAnswer
		{
			public int queuedAtRun;
			public Action dispatch;
		}

		private static readonly List<PendingAnswer> pending = new List<PendingAnswer>();
		private static int runs;

		/// <summary>Queues an answer; <paramref name="onArrival"/> updates the client's own state when it arrives.</summary>
		internal static void Queue<T>(T answer, Action onArrival = null) where T : struct
		{
			pending.Add(new PendingAnswer
			{
				queuedAtRun = runs,
				dispatch = () =>
				{
					if (onArrival != null)
					{
						onArrival();
					}
					Callback<T>.Dispatch(answer);
				}
			});
		}

		/// <summary>
		/// Hands out the answers queued before the previous run, in the order they were queued. Run once a frame,
		/// an answer queued during frame N arrives on frame N+1 or N+2, never on the frame it was asked for.
		/// </summary>
		public static void RunCallbacks()
		{
			runs++;
			List<PendingAnswer> due = pending.FindAll(p => p.queuedAtRun <= runs - 2);
			pending.RemoveAll(p => p.queuedAtRun <= runs - 2);
			foreach (PendingAnswer answer in due)
			{
				answer.dispatch();
			}
		}
	}
}
