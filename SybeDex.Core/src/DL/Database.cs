using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using SQLite;

namespace SybeDex.DL
{
	/// <summary>
	/// The local SQLite database in the app's files folder; a table is made when it is first used.
	/// </summary>
	public static class Database
	{
		private static readonly object DatabaseLock = new object();
		private static readonly HashSet<Type> Tables = new HashSet<Type>();
		private static SQLiteConnection _connection;

		private static SQLiteConnection Connection<T>()
		{
			if (_connection == null)
			{
				_connection = new SQLiteConnection(Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "sybedex.db3"));
			}
			if (Tables.Add(typeof(T)))
			{
				_connection.CreateTable(typeof(T));
			}
			return _connection;
		}

		public static List<T> GetItems<T>(Expression<Func<T, bool>> predicate = null) where T : new()
		{
			lock (DatabaseLock)
			{
				var table = Connection<T>().Table<T>();
				return (predicate == null ? table : table.Where(predicate)).ToList();
			}
		}

		public static void ClearTable<T>()
		{
			lock (DatabaseLock)
			{
				Connection<T>().DeleteAll<T>();
			}
		}

		public static void SaveItems<T>(List<T> items)
		{
			lock (DatabaseLock)
			{
				Connection<T>().InsertAll(items, typeof(T));
			}
		}

		/// <summary>
		/// Replaces the stored item with the same key, if its table has one.
		/// </summary>
		public static void SaveItem<T>(T item)
		{
			lock (DatabaseLock)
			{
				Connection<T>().InsertOrReplace(item, typeof(T));
			}
		}

		public static void DeleteItems<T>(Expression<Func<T, bool>> predicate) where T : new()
		{
			lock (DatabaseLock)
			{
				Connection<T>().Table<T>().Delete(predicate);
			}
		}
	}
}
