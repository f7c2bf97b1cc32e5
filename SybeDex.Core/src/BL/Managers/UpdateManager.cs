using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using SybeDex.BL.Contracts;
using SybeDex.DAL;
using SybeDex.SAL;

namespace SybeDex.BL.Managers
{
	/// <summary>
	/// Keeps the club app server's tables in the local database up to date.
	/// </summary>
	public static class UpdateManager
	{
		/// <summary>
		/// A table is fetched again once its last update is older than this.
		/// </summary>
		private static readonly TimeSpan UpdateInterval = TimeSpan.FromMinutes(5);
		private static readonly Dictionary<Type, DateTime> LastUpdates = new Dictionary<Type, DateTime>();
		private static readonly object UpdateLock = new object();
		private static string _clubCode;
		private static bool _force;

		public static event EventHandler UpdateFinished;

		/// <summary>
		/// Brings each table that is due for the club; a forced update or another club makes all of them due.
		/// </summary>
		public static async Task<bool> Update(string clubCode, bool force)
		{
			bool success = true;
			lock (UpdateLock)
			{
				if (clubCode != _clubCode)
				{
					LastUpdates.Clear();
					_clubCode = clubCode;
				}
				_force = force;
			}

			try
			{
				await UpdateTable<Vertaling>(clubCode);
				await UpdateTable<Analytics>(clubCode);
				await UpdateTable<MenuItem>(clubCode);
				await UpdateTable<Pagina>(clubCode);
				DataManager.ClearMemoryCache();
			}
			catch (Exception ex)
			{
				Debug.WriteLine("UpdateManager.Update : " + ex);
				success = false;
			}

			var handler = UpdateFinished;
			if (handler != null)
			{
				handler(null, new UpdateFinishedEventArgs(success));
			}
			return success;
		}

		private static async Task UpdateTable<T>(string clubCode) where T : IBusinessEntity, new()
		{
			if (await ApiParser.Default.UpdateTable<T>(clubCode))
			{
				lock (UpdateLock)
				{
					LastUpdates[typeof(T)] = DateTime.Now;
				}
			}
		}

		/// <summary>
		/// Makes every table due again, for when the local copies were cleared.
		/// </summary>
		public static void Reset()
		{
			lock (UpdateLock)
			{
				LastUpdates.Clear();
			}
		}

		public static bool GetUpdateYesNo<T>() where T : IBusinessEntity, new()
		{
			lock (UpdateLock)
			{
				DateTime last;
				return _force || !LastUpdates.TryGetValue(typeof(T), out last) || DateTime.Now - last > UpdateInterval;
			}
		}
	}
}
