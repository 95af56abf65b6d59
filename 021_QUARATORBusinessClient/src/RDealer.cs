/*
 * Represents a dealer client whose owner and authority period are kept in an attached RObjectLink
 * instead of in its own fields. Owner, StartDate and EndDate read and write through ObjectLink,
 * and replacing the link raises change notifications for all of them. Pre-save validation requires
 * an owner with a nonzero ID and type, plus both dates with the start before the end. Saving
 * writes the base record first and then the link, while deletion removes the link before the base
 * record. ObjectLink must be assigned before StartDate, EndDate, NeedToSave or saving are used,
 * because those members dereference it without a null check.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Client
{
public class RDealer : RBailiffClient
{
	private RObjectLink _objectLink;
	private IObject _owner;
	private DateTime? _startDate;
	private DateTime? _endDate;
		
	public RDealer ()
	{
	}

	protected override void Initialization()
	{
		base.SetTypeID(RObjectStandardTypes.Dealer);
	}

	public RObjectLink ObjectLink
	{
		get { return _objectLink; }
		set
		{
			if(_objectLink != value)
			{
				_objectLink = value;

				// Owner and both dates are derived from the link, so each of them is reported as
				// changed when the link is replaced.
				NotifyPropertyChanged(() => Owner);
				NotifyPropertyChanged(() => StartDate);
				NotifyPropertyChanged(() => EndDate);
				NotifyPropertyChanged(() => ObjectLink);
			}
		}
	}

	public IObject Owner
	{
		get { return ObjectLink == null ? null : ObjectLink.Owner; }
		// Setting Owner has no effect while no link is assigned.
		set { if (ObjectLink != null && ObjectLink.Owner != value) { ObjectLink.Owner = value; NotifyPropertyChanged(() => Owner); } }
	}
	
	[RValidateProperty()]
	public DateTime? StartDate
	{
		get { return ObjectLink.StartDate; }
		set
		{
			if (ObjectLink.StartDate != value)
			{
				ObjectLink.StartDate = value;
				NotifyPropertyChanged(() => StartDate);
			}
		}
	}
	
	[RValidateProperty()]
	public DateTime? EndDate
	{
		get { return ObjectLink.EndDate; }
		set
		{
			if (ObjectLink.EndDate != value)
			{
				ObjectLink.EndDate = value;
				NotifyPropertyChanged(() => EndDate);
			}
		}
	}

	protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
	{
		IErrorCollection Result = base.VirtValidateBeforeSaving(provider);

		if (Owner == null)
			Result.Add(new RError("TEXT", "Объект владелец дилера не задан."));
		else if (Owner.ID == 0 || Owner.TypeID == 0)
			Result.Add(new RError("TEXT", "Идентификатор или тип объекта владельца дилера не задан."));

		// Example: a start and an end both on 1 March add the period error, because equal dates
		// are rejected. If either date is missing, only the missing-date errors are added.
		if (StartDate != null && EndDate != null)
		{
			if (StartDate.Value >= EndDate.Value)
				Result.Add(new RError("TEXT", "Срок полномочий дилера задан не верно."));
		}
		else
		{
			if (StartDate == null)
				Result.Add(new RError("TEXT", "Дата начала полномочий дилера не задана."));
			if (EndDate == null)
				Result.Add(new RError("TEXT", "Дата окончания полномочий дилера не задана."));
		}
		
		return Result;
	}

	protected override void VirtSave(IRSaveProvider pConnection)
	{
		base.VirtSave(pConnection);

		// The link is saved only after the base save returns, so an exception from the base save
		// leaves the link unsaved.
		ObjectLink.Save(pConnection);
	}

	protected override void VirtDelete(IRSaveProvider provider)
	{
		// A dealer without a link goes straight to the base deletion.
		if (ObjectLink != null)
			ObjectLink.Delete(provider);

		base.VirtDelete(provider);
	}

	protected override IErrorCollection VirtCheckValue(string propName, object propValue)
	{
		IErrorCollection Result = base.VirtCheckValue(propName, propValue);

		switch (propName)
		{
			case "StartDate":
				// A value that is not a DateTime becomes null here and gets the same required-date
				// error as a null value.
				DateTime? date = (propValue as DateTime?);
				if (propValue == null || date == null)
				{
					Result.Add(new RError("TEXT", "Необходимо задать дату начала полномочий дилера."));
				}
				else if (EndDate != null && EndDate <= date.Value)
				{
					Result.Add(new RError("TEXT", "Дата начала полномочий дилера не может быть позже или равна даты окончания полномочий."));
				}
				break;

			case "EndDate":
				date = (propValue as DateTime?);
				if (propValue == null || date == null)
				{
					Result.Add(new RError("TEXT", "Необходимо задать дату окончания полномочий дилера."));
				}
				else if (StartDate != null && StartDate >= date.Value)
				{
					Result.Add(new RError("TEXT", "Дата окончания полномочий дилера не может быть раньше или равна даты начала полномочий."));
				}
				break;

			case "NAMF":
				// A null value is treated as a blank name.
				string nameF = Convert.ToString(propValue);
				// A name made only of spaces is rejected, as is an empty one.
				if (String.IsNullOrEmpty(nameF) || String.IsNullOrWhiteSpace(nameF))
				{
					Result.Add(new RError("TEXT", "Необходимо задать фамилию дилера."));
				}
				break;

			case "NAMI":
				string nameI = Convert.ToString(propValue);
				if (String.IsNullOrEmpty(nameI) || String.IsNullOrWhiteSpace(nameI))
				{
					Result.Add(new RError("TEXT", "Необходимо задать имя дилера."));
				}
				break;
		}
		
		return Result;
	}

	public bool NeedToSave
	{
		// Reflects only the link's state and throws if no link is assigned.
		get { return ObjectLink.NeedToSave; }
	}
}
}
