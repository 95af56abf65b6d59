/*
 * Represents one dictionary row as a business object that is loaded, deleted and saved through the
 * stored procedures named in the class attributes. Each property is tied to a column and parameter
 * name. Every getter calls CheckLoad first, so reading a property may load the row, while setters
 * only store the value. IntIsInsert starts at -1 and becomes 1 when the object is marked new.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Core
{
	/// <summary>
	/// Хранние строку словаря элементов
	/// </summary>
	[RLoadProcedureAttribute("SERV.GetStandardItem", ThisOnly = true)]
	[RDeleteProcedureAttribute("SERV.DeleteStandardItem", ThisOnly = true)]
	[RSavedProcedureAttribute("SERV.SaveStandardItem", ThisOnly = true)]
	public class RSystemBusinessObjectsConstantDictionaryItem :RBaseObject
	{
		public RSystemBusinessObjectsConstantDictionaryItem()
		{
		}

		/// <summary>
		/// The id, string id and type identify the row. The other fields keep their defaults until
		/// the row is loaded or they are set.
		/// </summary>
		public RSystemBusinessObjectsConstantDictionaryItem(decimal id, string stringId, decimal codeType):this()
		{
			m_ID = id;
			m_StringId = stringId;
			m_CodeType = codeType;
		}

		public RSystemBusinessObjectsConstantDictionaryItem(decimal id, decimal codeType):this()
		{
			m_ID = id;
			m_CodeType = codeType;
		}

        #region private fields

		protected decimal m_ID;
		protected string m_Name;
		protected string m_StringId;
		protected string m_ShortName;
		protected decimal m_CodeType;
		protected string m_ListOfUsingSystems;
		protected decimal m_IntIsInsert;
		#endregion private fields

		/// <summary>
		/// Strings start out empty rather than null, so getters and ToString give empty text before
		/// a load. The -1 differs from the 1 that OnNewChanged sets for new objects.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			m_StringId = string.Empty;
			m_Name = string.Empty;
			m_ShortName = string.Empty;
			m_ListOfUsingSystems = string.Empty;
			m_IntIsInsert = -1;
		}


		#region Свойства класса RSystemBusinessObjectsConstantDictionaryItem

		/// <summary>
		/// Значение словаря (кода)
		/// </summary>
		[RSavedProperty("p_nT80CSTK", "", LoadOraType = DbParameterType.dbtVarchar, LoadDirection = ParameterDirection.Input)]
		[RSavedProperty("T80CSTK", "p_nCSTK", DeleteName = "p_nCSTK")]
		public string StringId
		{
			get
			{
				CheckLoad();

				return m_StringId;
			}
			set
			{
				m_StringId = value;
			}
		}


		/// <summary>
		/// Тип словаря
		/// </summary>
		[RSavedProperty("p_nT80CTYP", "", LoadOraType = DbParameterType.dbtNumber, LoadDirection = ParameterDirection.Input)]
		[RSavedProperty("T80CTYP", "p_nCTYP", DeleteName = "p_nCTYP")]
		public virtual decimal CodeType
		{
			get
			{
				CheckLoad();

				return m_CodeType;
			}
			set
			{
				m_CodeType = value;
			}

		}


		/// <summary>
		/// внутренний код элемента
		/// </summary>
		[RSavedProperty("p_nT80CNMK", "", LoadOraType=DbParameterType.dbtNumber, LoadDirection=ParameterDirection.Input)]
		[RSavedProperty("T80CNMK", "p_nCNMK", DeleteName="p_nCNMK")]
		public decimal IDe
		{
			get
			{
				CheckLoad();

				return m_ID;
			}
			set
			{
				m_ID = value;
			}

		}
		
		/// <summary>
		/// краткие наименования
		/// </summary>
		[RSavedProperty("T80CSDS", "p_nCSDS")]
		public string ShortName
		{
			get
			{
				CheckLoad();
				return m_ShortName;
			}
			set
			{
				m_ShortName = value;
			}
		}

		/// <summary>
		/// Полное наименование
		/// </summary>
		[RSavedProperty("T80CLDS", "p_nCLDS")]
		public string Name
		{
			get
			{
				CheckLoad();
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		/// <summary>
		/// список систем, использующих данный элемент
		/// </summary>
		[RSavedProperty("T80SUSE", "p_nSUSE")]
		public string ListOfUsingSystems
		{
			get
			{
				CheckLoad();
				return m_ListOfUsingSystems;
			}
			set
			{
				m_ListOfUsingSystems = value;
			}
		}


		/// <summary>
		/// Unlike the other properties, its attribute names only the p_nUPD parameter and no
		/// column. It holds 1 for new objects, otherwise -1 unless it is set.
		/// </summary>
		[RSavedProperty("", "p_nUPD")]
		public decimal IntIsInsert
		{
			get
			{
				CheckLoad();
				return m_IntIsInsert;
			}
			set
			{
				m_IntIsInsert = value;
			}
		}
		#endregion



		/// <summary>
		/// Runs when the New flag changes. A new object gets IntIsInsert 1, and clearing New leaves
		/// the value as it was.
		/// </summary>
		protected override void OnNewChanged()
		{
			base.OnNewChanged();

			if (New)
				IntIsInsert = 1;
		}

		/// <summary>
		/// e.g. IDe 5 and Name "Cash" give "5 Cash". Both getters call CheckLoad, so ToString may
		/// load the row.
		/// </summary>
		public override string ToString()
		{
			return this.IDe + " " + this.Name;
		}

		
	}


	
}
