using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Interfaces;

namespace QUARATOR.Business.Document
{
	public static class RClipHelper
	{
		/// <summary>
		/// Linear scan that returns the first link whose member ID matches; an empty collection or
		/// no match yields null, so callers must check the result.
		/// </summary>
		public static RObjectLink Find(this RObjectLinkCollection collection, decimal Id)
		{
			foreach (RObjectLink i in collection)
			{
				if (i.Member.ID == Id)
				{
					return i;
				}
			}
			return null;
		}
	}

	[RReadCollection("SourceDoc.DocumentGetCollection", ThisOnly = true)]
	public class RClipCollection : RBaseObjectCollection<RClip>
	{
		private List<RClipStates> _documentStatList;

		[RServiceProperty("DocumentType")]
		public decimal DocumentType { get; private set; }

		[RServiceProperty("DocumentStatList")]
		public string DocumentStatList { get; private set; }

		/// <summary>
		///  onstructor конструктор который вызывет BFront и заполняет коллекцию тем что было отобранно при построении клипборда
		/// </summary>
		/// <param name="documentType"></param>
		/// <param name="documentStatList"></param>
		public RClipCollection(decimal documentType, List<RClipStates> documentStatList)
		{
			// Both the decimal type and the comma-joined state list are exposed as service
			// properties, presumably feeding the read service named in the attribute.
			DocumentType = documentType;
			_documentStatList = documentStatList;
			DocumentStatList = String.Empty;
			// Builds a comma-separated list of the enum's integer values, e.g. states 2 and 5 give
			// "2,5"; an empty list leaves an empty string.
			foreach (var val in documentStatList)
			{
				int converted = (int)val;
				if (!String.IsNullOrEmpty(DocumentStatList))
				{
					DocumentStatList += ',';
				}
				DocumentStatList += converted;
			}
		}

		public RClipCollection(decimal documentType, string documentStatList)
		{
			DocumentType = documentType;
			// This constructor takes the state list only as a string, so the typed list is
			// filled from its comma-separated state values for TryLoad to check against.
			_documentStatList = new List<RClipStates>();
			if (!String.IsNullOrEmpty(documentStatList))
			{
				foreach (var part in documentStatList.Split(','))
				{
					RClipStates state;
					if (Enum.TryParse(part.Trim(), out state))
					{
						_documentStatList.Add(state);
					}
				}
			}
			DocumentStatList = documentStatList;
		}

		/// <summary>
		/// событие вызывается в двух случаях:
		/// 1. Было добавлено новое значение.
		/// 2. Был добавлен новый дубль для существующего ключа.
		/// </summary>
		/// <param name="id"></param>
		public void gotEvent(decimal id)
		{
			// An id already present only refreshes the existing clip; a new clip is loaded only
			// when no item matched.
			var bAlreadyExists = false;
			//проверим нет ли таких клипов в коллекции, хотя по идее не должно быть
			foreach (RClip item in this)
			{
				if (item.ID == id)
				{
					item.RefreshBlocked();
					bAlreadyExists = true;
				}
			}
			if (!bAlreadyExists)
			{
				TryLoad(id);
			}
		}

		/// <summary>
		/// Метод который подгружает клипборд
		/// </summary>
		/// <param name="id"></param>
		public void TryLoad(decimal id)
		{
			//проверим нет ли таких клипов в коллекции, хотя по идее не должно быть
			foreach (RClip item in this)
			{
				if (item.ID == id)
				{
					return;
				}
			}
			// The clip is constructed from the id before its state is known, and is kept only if
			// that state is in the typed state list.
			var newClip = new RClip(id);
			if (_documentStatList.Contains(newClip.RState))
			{
				this.Add(newClip);
			}
		}
	}
}
