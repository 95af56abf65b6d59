using System;

namespace QUARATOR.Business.Client
{
	/// <summary>
	/// Формат имен полей ФИО
	/// </summary>
	public class RClientFIOFieldDescription
	{
		/// <summary>
		/// Takes the display names of the surname, first name and patronymic fields.
		/// </summary>
		public RClientFIOFieldDescription(String lastNameDescription, String firstNameDescription, String middleNameDescription)
		{
			LastNameDescription = lastNameDescription;
			FirstNameDescription = firstNameDescription;
			MiddleNameDescription = middleNameDescription;
		}

		/// <summary>
		/// Описание поля фамилия
		/// </summary>
		public String LastNameDescription { get; set; }

		/// <summary>
		/// Описание поля имя
		/// </summary>
		public String FirstNameDescription { get; set; }

		/// <summary>
		/// Описание поля отчество
		/// </summary>
		public String MiddleNameDescription { get; set; }

	}
}
