/*
 * Describes a gateway record that is read and saved through the stored procedures named in its
 * attributes, with the RSavedProperty attributes binding each property to a column and a
 * parameter. Every property getter calls CheckLoad before it returns its backing field. String
 * getters turn null into an empty string. LogLevel is a cached lookup built from the one-character
 * LogLevelID code.
 */
using System;
using System.Data;


using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;


namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>Шлюз</summary>
    /// <remarks></remarks>
    [RSavedProcedure("EXTERNAL_SYSTEM.ExternalSystemGateway_Save", AutoAddErrorParam = true)]
    [RLoadProcedure("EXTERNAL_SYSTEM.ExternalSystemGateway_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("i31name", "p_sNAME", "Name")]
    [RSavedClassProperty("p_nGTID", "p_nGTID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    public class RExternalSystemGateway : RObject
    {
		#region Fields (3) 

		private string sDllName;
		private decimal nFlags;

		private string sLogLevelID;
		private RStandardCollectionItem objLogLevel;

		#endregion Fields 

		#region Constructors (1) 

		public RExternalSystemGateway() :
			base(false)
		{
			Initialization();
		}

		#endregion Constructors 

		private void Initialization()
		{
		}

		#region Properties (6) 

		/// <summary>
		/// ИМЯ ФАЙЛА КЛАССА
		/// </summary>
		/// <remarks></remarks>
		[RSavedProperty("i31dlln", "p_sDLLN")]
		public string DllName
		{
			get
			{
				CheckLoad();
				// The empty string is written back into the field, so later reads skip this branch
				// and every caller gets the same non-null value.
				if (sDllName == null)
				{
					sDllName = String.Empty;
				}
				return sDllName;
			}
			set
			{
				sDllName = value;
				NotifyPropertyChanged("DllName");
			}
		}

        /// <summary>
        /// поле доп.установок
        /// </summary>
        /// <remarks></remarks>
        [RSavedProperty("i31flag", "p_nFLAG")]
        private decimal Flags
        {
            get
            {
                CheckLoad();
                return nFlags;
            }
            set
            {
                nFlags = value;
            }
        }

		/// <summary>Уровень журналирования  NVARCHAR2(1)</summary>
		/// <remarks></remarks>
		[RSavedProperty("i31logl", "p_sLOGL")]
		private string LogLevelID
		{
			get
			{
				// Because a null code becomes empty here, the string.IsNullOrEmpty check in the
				// LogLevel getter skips the collection lookup when no level is set.
				CheckLoad(); if (sLogLevelID == null)
				{
					sLogLevelID = string.Empty;
				}
				return sLogLevelID;
			}
			set
			{
				sLogLevelID = value;
				// Dropping the cached item makes the next LogLevel read resolve the new code, so
				// LogLevel never returns the item for an old code.
				objLogLevel = null;
				NotifyPropertyChanged("LogLevelID");
				NotifyPropertyChanged("LogLevel");
			}
		}
		public RStandardCollectionItem LogLevel
		{
			get
			{
				CheckLoad();
				// Resolved once from the LogLevels collection using the one-character
				// level code.
				if (objLogLevel == null && !string.IsNullOrEmpty(LogLevelID))
				{
					objLogLevel = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.LogLevels).FindByID(LogLevelID);
				}
				return objLogLevel;
			}
			set
			{
				// This setter stores the assigned item in objLogLevel, so the getter returns it.
				// The LogLevelID setter resets it.
				if (value != null)
					sLogLevelID = value.StringID;
				else
					sLogLevelID = null;
				objLogLevel = value;
				NotifyPropertyChanged("LogLevel");
				NotifyPropertyChanged("LogLevelID");
			}
		}

		/// <summary> true - использовать рабочий диапазон
		/// false - использовать диапазон по-умолчанию </summary>
		/// <remarks></remarks>
		[RSavedProperty("", "p_bStandardRange")]
		public bool StandardRange
		{
			get
			{
				CheckLoad();
				return bStandardRange;
			}
			set
			{
				bStandardRange = value;
				NotifyPropertyChanged(() => StandardRange);
			}
		}
		/// <summary>
		/// Backing field for StandardRange; its RSavedProperty attribute gives only the parameter
		/// name p_bStandardRange and an empty column name.
		/// </summary>
		bool bStandardRange;

		#endregion Properties 
    } //class RExternalSystemGateway 
} //namespace QUARATOR.Business.ExternalSystem
