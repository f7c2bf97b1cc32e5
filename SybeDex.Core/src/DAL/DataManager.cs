/*
 * Reads and writes the app's local tables through Database. Translations, analytics rows and pages
 * are read once into static caches guarded by CacheLock and rebuilt lazily after ClearMemoryCache.
 * UpdateManager calls ClearMemoryCache after its four table updates finish without an exception,
 * and ResetClub calls it after clearing the club's tables. Menu items, sponsors and favourites are
 * queried from the database on every call.
 */
using System.Collections.Generic;
using System.Linq;
using SybeDex.BL;
using SybeDex.BL.Managers;
using SybeDex.DL;

namespace SybeDex.DAL
{
	/// <summary>
	/// The app's local data: the club app server's tables, kept in memory once read, sponsors and favourite teams.
	/// </summary>
	public static class DataManager
	{
		private static readonly object CacheLock = new object();
		private static Dictionary<string, Vertaling> _translations;
		private static Dictionary<string, Analytics> _analytics;
		private static List<Pagina> _paginas;

		public static Vertaling GetTranslation(string key)
		{
			Vertaling translation;
			// Returns null for a key that has no translation row, so callers must handle a missing
			// text.
			return Translations().TryGetValue(key, out translation) ? translation : null;
		}

		public static Analytics GetAnalytics(string screen)
		{
			Analytics analytics;
			return AnalyticsScreens().TryGetValue(screen, out analytics) ? analytics : null;
		}

		/// <summary>
		/// The menu items in the server's order, each with its pages.
		/// </summary>
		public static List<MenuItem> GetMenuItems()
		{
			var menuItems = Database.GetItems<MenuItem>();
			foreach (var menuItem in menuItems)
			{
				// Each menu item filters the cached page list by its Id, so the pages are read
				// from the database at most once for the whole loop.
				menuItem.Paginas = GetPaginasMenu(menuItem.Id);
			}
			return menuItems;
		}

		public static Pagina GetPagina(string id)
		{
			return Paginas().FirstOrDefault(p => p.Id == id);
		}

		public static List<Pagina> GetPaginasMenu(string menuId)
		{
			return Paginas().Where(p => p.MenuId == menuId).ToList();
		}

		public static Sponsor GetSponsor(string banner)
		{
			// Queried on each call; Banner is the primary key, so at most one row matches.
			return Database.GetItems<Sponsor>(s => s.Banner == banner).FirstOrDefault();
		}

		public static void SaveSponsors(List<Sponsor> sponsors)
		{
			foreach (var sponsor in sponsors)
			{
				Database.SaveItem(sponsor);
			}
		}

		public static void ClearSponsors()
		{
			Database.ClearTable<Sponsor>();
		}

		public static List<Favoriet> GetFavorites()
		{
			return Database.GetItems<Favoriet>();
		}

		public static bool HasFavorites()
		{
			return GetFavorites().Count > 0;
		}

		/// <summary>
		/// Whether either team, where given, is a favourite.
		/// </summary>
		public static bool IsFavorite(string teamId, string otherTeamId)
		{
			// With favourites {"T1"}, IsFavorite("T2", "T1") is true and IsFavorite("T1", "") is
			// true. A row with an empty TeamId could match an empty second id, but the Any check
			// drops it.
			return Database.GetItems<Favoriet>(f => f.TeamId == teamId || f.TeamId == otherTeamId).Any(f => !string.IsNullOrEmpty(f.TeamId));
		}

		public static void FavoriteToggle(string teamId)
		{
			// Checks only this team, then deletes its row or inserts one, so two calls in a row
			// return to the starting state.
			if (IsFavorite(teamId, string.Empty))
			{
				Database.DeleteItems<Favoriet>(f => f.TeamId == teamId);
			}
			else
			{
				Database.SaveItem(new Favoriet { TeamId = teamId });
			}
		}

		/// <summary>
		/// Forgets the previous club's menu, pages, sponsors and favourite teams; the next update brings the tables again.
		/// </summary>
		public static void ResetClub()
		{
			Database.ClearTable<MenuItem>();
			Database.ClearTable<Pagina>();
			Database.ClearTable<Sponsor>();
			Database.ClearTable<Favoriet>();
			// Clearing the update times makes every table due on the next Update. Clearing the
			// cache stops the previous club's pages and texts from being served out of memory.
			UpdateManager.Reset();
			ClearMemoryCache();
		}

		public static void ClearMemoryCache()
		{
			lock (CacheLock)
			{
				_translations = null;
				_analytics = null;
				_paginas = null;
			}
		}

		private static Dictionary<string, Vertaling> Translations()
		{
			lock (CacheLock)
			{
				// Rows with a null key are skipped, and a repeated key keeps the first row read,
				// so ToDictionary never meets a duplicate. For example, two rows with key "k" give
				// one entry.
				return _translations ?? (_translations = Database.GetItems<Vertaling>().Where(v => v.Sleutel != null).GroupBy(v => v.Sleutel).ToDictionary(g => g.Key, g => g.First()));
			}
		}

		private static Dictionary<string, Analytics> AnalyticsScreens()
		{
			lock (CacheLock)
			{
				return _analytics ?? (_analytics = Database.GetItems<Analytics>().Where(a => a.Screen != null).GroupBy(a => a.Screen).ToDictionary(g => g.Key, g => g.First()));
			}
		}

		private static List<Pagina> Paginas()
		{
			lock (CacheLock)
			{
				// Returns the cached list itself, shared by every caller until the next
				// ClearMemoryCache; GetPaginasMenu hands out a new filtered list instead.
				return _paginas ?? (_paginas = Database.GetItems<Pagina>());
			}
		}
	}
}
