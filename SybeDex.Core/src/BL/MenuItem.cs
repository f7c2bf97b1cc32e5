/*
 * Represents a side-menu row stored in the local database, keyed by nothing but its columns. The
 * two Ignore properties are not stored. DataManager.GetMenuItems fills Paginas with the pages
 * whose MenuId equals Id. Selected lives only in memory.
 */
using System.Collections.Generic;
using SQLite;
using SybeDex.BL.Contracts;

namespace SybeDex.BL
{
	/// <summary>
	/// An item of the side menu from the club app server.
	/// </summary>
	public class MenuItem : IBusinessEntity
	{
		private string _id;
		private string _titel;
		private ScreenType _type;
		private string _icoonUrl;
		private List<Pagina> _paginas;
		private bool _selected;

		public string Id
		{
			get
			{
				return _id;
			}

			set
			{
				_id = value;
			}
		}

		public string Titel
		{
			get
			{
				return _titel;
			}

			set
			{
				_titel = value;
			}
		}

		public ScreenType Type
		{
			get
			{
				return _type;
			}

			set
			{
				_type = value;
			}
		}

		public string IcoonUrl
		{
			get
			{
				return _icoonUrl;
			}

			set
			{
				_icoonUrl = value;
			}
		}

		[Ignore]
		public List<Pagina> Paginas
		{
			get
			{
				return _paginas;
			}

			set
			{
				_paginas = value;
			}
		}

		[Ignore]
		public bool Selected
		{
			get
			{
				return _selected;
			}

			set
			{
				_selected = value;
			}
		}
	}
}
