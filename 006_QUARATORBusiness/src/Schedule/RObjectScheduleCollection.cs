/*
 * Holds the schedules attached to one owner object, which is set in the constructor and used for
 * every database call. The collection is read through a cursor keyed by the owner's ID and type,
 * and it is deleted as a whole with a single service call. ValidateSchedulies collects error
 * messages without throwing, and Save assigns the owner to the live items before the base save.
 */
using System;
using System.Linq;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
	/// <summary>
	/// Rows come from the OBJECT_SCHEDULE.ObjectScheduleList_GetCRS cursor, and the C18OBID column
	/// identifies each item.
	/// </summary>
	[RReadCollection("OBJECT_SCHEDULE.ObjectScheduleList_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.Cursor, ColID = "C18OBID")]
	public class RObjectScheduleCollection : RObjectCollection<IObjectSchedule>, IObjectScheduleCollection
	{
		public RObjectScheduleCollection(IObject owner)
		{
			Owner = owner;
		}

		[RNonServiceProperty]
		public IObject Owner { get; set; }

		/// <summary>
		/// MBID and MBST supply the read parameters from Owner, so Owner must be set before the
		/// collection is loaded.
		/// </summary>
		[RServiceProperty("p_nMBID")]
		private decimal MBID
		{
			get { return Owner.ID; }
		}

		[RServiceProperty("p_nMBST")]
		private decimal MBST
		{
			get { return (decimal)Owner.TypeID; }
		}

		/// <summary>
		/// Deletes all of the owner's schedules through one service call keyed by owner ID and
		/// type, rather than deleting items one by one.
		/// </summary>
		public override void Delete(IRSaveProvider provider)
		{
			RObjectScheduleCollectionDeleteService svc = new RObjectScheduleCollectionDeleteService(Owner);
			svc.Execute(provider);
		}

		/// <summary>
		/// A condition schedule is shown by its own name; any other schedule is shown by the name
		/// of its schedule type.
		/// </summary>
		private string GetScheduleName(RObjectSchedule schedule)
		{
			string result = schedule.ScheduleType.Name;
			if(schedule.IsContitionSchedule)
			{
				result = schedule.Name;
			}
			return result;
		}

		/// <summary>
		/// Gathers errors from four checks into one collection: schedules with no actual records,
		/// duplicate schedules, mandatory schedule types with no schedule, and condition schedules
		/// with no base schedule. Deleted items are skipped in every check.
		/// </summary>
		public RErrorCollection ValidateSchedulies()
		{
			RErrorCollection result = new RErrorCollection();
			foreach (RObjectSchedule schedule in Items.Where(p => !p.Deleted))
			{
				if (!schedule.ScheduleContent.HasActualRecords())
				{
					result.Add(new RError("TEXT", "Не задана ни одной записи в расписании '" + GetScheduleName(schedule) + "'"));
				}
			}
			// Compares each pair of live items only once, with j starting after i. Three identical
			// schedules therefore produce three messages, for the pairs (0,1), (0,2) and (1,2).
			for(int i= 0; i < Items.Count; i++)
			{
				RObjectSchedule firstSchedule = Items[i] as RObjectSchedule;
				if(!firstSchedule.Deleted)
				{
					// The key joins the type ID and the schedule name, e.g. type 5 with name "A"
					// gives "5^A". Two schedules are duplicates only when both parts match.
					string firstKey = firstSchedule.ScheduleType.ID + "^" + firstSchedule.Name;
					for (int j = i + 1; j < Items.Count; j++)
					{
						RObjectSchedule secondSchedule = Items[j] as RObjectSchedule;
						if (!secondSchedule.Deleted)
						{
							string secondKey = secondSchedule.ScheduleType.ID + "^" + secondSchedule.Name;
							if(firstKey.Equals(secondKey))
							{
								result.Add(new RError("TEXT", "Заданы одинаковые расписания '" + GetScheduleName(firstSchedule) + "'"));
							}
						}
					}
				}
			}
			// These type links depend on the owner's type, and the later condition check uses them
			// again.
			RScheduleTypeLinkCollection typeLinks = RScheduleTypeCollectionPull.GetObjectScheduleLinkTypes(Owner.TypeID);
			foreach(RScheduleTypeLink typeLink in typeLinks)
			{
				if(typeLink.IsMandatory)
				{
					// A mandatory type is satisfied by any live schedule of that type, whether or
					// not it is a condition schedule.
					if(Items.Where(p=>!p.Deleted && p.ScheduleType.ID == typeLink.ScheduleType.ID).FirstOrDefault() == null)
					{
						result.Add(new RError("TEXT", "Для типа расписания '" + typeLink.ScheduleType.Name + "' для объекта должно быть зарегистрировано хотя бы одно расписание"));
					}
				}
			}
			foreach(RObjectSchedule os in Items.Where(p => !p.Deleted))
			{
				if(os.IsContitionSchedule)
				{
					RScheduleTypeLink typeLink = typeLinks.Where(p => p.ScheduleType.ID == os.ScheduleType.ID).FirstOrDefault();
					// A condition schedule needs a live base schedule of the same type only when
					// its type has a link and that link does not mark the base as unnecessary.
					// With no link, no error is added.
					if(typeLink != null && !typeLink.IsBaseUnnecessary)
					{
						if(Items.Where(p => !p.Deleted && p.ScheduleType.ID == os.ScheduleType.ID && !p.IsContitionSchedule).FirstOrDefault() == null)
						{
							result.Add(new RError("TEXT", "Для условного расписания '" + GetScheduleName(os) + "' не задано основное расписание типа '" + os.ScheduleType.Name + "'"));
						}
					}
				}
				if (!os.ScheduleContent.HasActualRecords())
				{
					result.Add(new RError("TEXT", "Не задана ни одной записи в расписании '" + GetScheduleName(os) + "'"));
				}
			}
			return result;
		}

		/// <summary>
		/// Only non-deleted items get Owner set before base.Save runs.
		/// </summary>
		public override void Save(IRSaveProvider provider)
		{
			foreach (RObjectSchedule item in Items.Where(p => !p.Deleted))
			{
				item.Owner = Owner;
			}
			base.Save(provider);
		}

	}
}
