// Stands in for Steamworks.NET's Callback<T>: a handler for one kind of Steam answer, called from
// SteamAPI.RunCallbacks (which SteamManager runs every frame).
using System.Collections.Generic;

namespace Steamworks
{
	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private static readonly List<Callback<T>> registered = new List<Callback<T>>();

		private readonly DispatchDelegate func;

		private Callback(DispatchDelegate func)
		{
			this.func = func;
		}

		/// <summary>Registers <paramref name="func"/> to receive every answer of type T from now on.</summary>
		public static Callback<T> Create(DispatchDelegate func)
		{
			var callback = new Callback<T>(func);
			registered.Add(callback);
			return callback;
		}

		internal static void Dispatch(T param)
		{
			foreach (Callback<T> callback in registered.ToArray())
			{
				callback.func(param);
			}
		}
	}
}
