/*
 * Holds one complex turnover of typical treasures: a header record plus a debit and a credit
 * RTreasureTurnover. Attributes bind it to the TREASUREREG load, save and delete procedures and
 * pair each column name with a parameter name. Every property getter calls CheckLoad before
 * returning its field, and the two turnovers are created on first read, with a different
 * constructor for new and for existing records. Saving runs the header, then the debit, then the
 * credit turnover, letting warning-only errors pass and rethrowing the rest. Deleting removes the
 * treasures of both turnovers before the header.
 */
using System.Data;

using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
	/// <summary>Сложные (внутрибанковские, внутрифилиальные) обороты типовыми ценностями.</summary>
	[RDeleteProcedure("TREASUREREG.TreasureComplexTurnover_Delete", AutoAddErrorParam = true)]
	[RLoadProcedure("TREASUREREG.TreasureComplexTurnover_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("TREASUREREG.TreasureComplexTurnover_Save", CallLoad = false)]
    [RSavedClassProperty("p_nFDID", "p_nFDID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("n08comm", "p_sCOMM", "Name")]
	[RSavedClassProperty("n08scde", "p_nSCDE", "ApplicationStateID")]
    public class RTreasureComplexTurnover:RBusinessObject
	{
		/// <summary>Конструктор.</summary>
		public RTreasureComplexTurnover() : base(false) {Initialization();}
		/// <summary>
		/// Passes the new-object flag straight to the base; unlike the parameterless constructor it
		/// skips Initialization, which is empty.
		/// </summary>
		public RTreasureComplexTurnover(bool bNew) : base(bNew) { }
		
		/// <summary>Определения, заполняемые при создании объекта.</summary>
		private void Initialization(){}
		
		// *** STANDARD PROPERTIES ***		

		/// <summary>ОН фазы.</summary>
		private decimal nPhaseID;
		
		/// <summary>
		/// Свойство, позволяющее получить/установить значение идентификатора этапа операции.
		/// </summary>
		[RSavedProperty("n08phid", "p_nPHID")]
		public decimal PhaseID
		{
			get
			{
				// Every getter in this class calls CheckLoad before reading its field, while
				// setters write the field directly without it.
				CheckLoad();
				return nPhaseID;
			}
			set
			{
				nPhaseID = value;
			}
		}
		
		/// <summary>Документ, в котором осуществлен внутреннего оборот.</summary>
		private decimal? nOperationDocumentID;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее ОН документа операции.
		/// </summary>
		[RSavedProperty("n08seid", "p_nSEID")]
		public decimal? OperationDocumentID
		{
			get
			{
				CheckLoad();
				return nOperationDocumentID;
			}
			set
			{
				nOperationDocumentID = value;
			}
		}
		
		/// <summary>ОН класса операции внутриведомственного оборота.</summary>
		private decimal nOperationID;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее ОН класса операции внутриведомственного оборота.
		/// </summary>
		[RSavedProperty("n08opid", "p_nOPID")]
		public decimal OperationID
		{
			get
			{
				CheckLoad();
				return nOperationID;
			}
			set
			{
				nOperationID = value;
			}
		}

		/// <summary>ОН архивной записи.</summary>
		private decimal nArhiveID;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее ОН архивной записи.
		/// </summary>
		[RSavedProperty("n08_arh", "p_nARH", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
		private decimal ArhiveID
		{
			get
			{
				CheckLoad();
				return nArhiveID;
			}
			set
			{
				nArhiveID = value;
			}
		}
		
		/// <summary>Идентификатор кассового режима.</summary>
		private decimal? nCashWorkingRegime;
		
		/// <summary>
		/// Свойство, позволяющее получить/установить идентификатор кассового режима.
		/// </summary>
		[RSavedProperty("n08kmod", "p_nKMOD")]
		public decimal? CashWorkingRegime
		{
			get
			{
				CheckLoad();
				return nCashWorkingRegime;
			}
			set
			{
				nCashWorkingRegime = value;
				// Unlike PhaseID, OperationDocumentID and OperationID, this setter raises a change
				// notification.
				NotifyPropertyChanged("CashWorkingRegime");
			}
		}

		/// <summary>Дебетовый оборот.</summary>
		private RTreasureTurnover objDebitTreasureTurnover;

		/// <summary>
		/// Свойство, позволяющее получить/установить дебетовый оборот.
		/// </summary>
		[RSavedProperty("n08dbid", "p_nDBID", "TreasureStoringPlaceID")]
		[RSavedProperty("n08dbst", "p_nDBST", "TreasureStoringPlaceTypeID")]
		[RSavedProperty("n08drst", "p_nDRST", "TypicalTreasureStateID")]
		[RSavedProperty("n08dtcn", "p_nDTCN", "TreasureUnitCount")]
		[RSavedProperty("n08dtsm", "p_nDTSM", "AmountInMinimalUnits")]
		[RSavedProperty("n08dtcr", "p_nDTCR", "CurrencyID")]
        [RSavedProperty("n08drid", "p_nDRID", "TypicalTreasureID")]
		public RTreasureTurnover DebitTreasureTurnover
		{
			get
			{
				CheckLoad();
				// The getter never returns null: a null assigned through the setter is replaced by
				// a fresh turnover on the next read.
				if (objDebitTreasureTurnover == null)
				{
					// A new header gets a turnover from the two-argument constructor, and an
					// existing one gets it from the four-argument form with both middle flags
					// false. The first argument is true here and false in the credit getter, and
					// both pass this object as the owner.
					if (this.New)
					{
						objDebitTreasureTurnover = new RTreasureTurnover(true, this);
					}
					else
					{
						objDebitTreasureTurnover = new RTreasureTurnover(true, false, false, this);
					}
				}
				return objDebitTreasureTurnover;
			}
			set 
			{
				objDebitTreasureTurnover = value;
				NotifyPropertyChanged("DebitTreasureTurnover");
			}
		}
	
		/// <summary>Кредитовый оборот.</summary>
		private RTreasureTurnover objCreditTreasureTurnover;

		/// <summary>
		/// Свойство, позволяющее получить/установить кредитовый оборот.
		/// </summary>
		[RSavedProperty("n08cbid", "p_nCBID", "TreasureStoringPlaceID")]
		[RSavedProperty("n08cbst", "p_nCBST", "TreasureStoringPlaceTypeID")]
		[RSavedProperty("n08crst", "p_nCRST", "TypicalTreasureStateID")]
		[RSavedProperty("n08ctcn", "p_nCTCN", "TreasureUnitCount")]
		[RSavedProperty("n08ctsm", "p_nCTSM", "AmountInMinimalUnits")]
		[RSavedProperty("n08ctcr", "p_nCTCR", "CurrencyID")]
        [RSavedProperty("n08crid", "p_nCRID", "TypicalTreasureID")]
			public RTreasureTurnover CreditTreasureTurnover
		{
			get
			{
				CheckLoad();
				// Same lazy creation as the debit side, with false as the first argument; a null
				// set through the setter is rebuilt on the next read.
				if (objCreditTreasureTurnover == null)
				{
					if (this.New)
					{
						objCreditTreasureTurnover = new RTreasureTurnover(false, this);
					}
					else
					{
						objCreditTreasureTurnover = new RTreasureTurnover(false, false, false, this);
					}
				}
				return objCreditTreasureTurnover;
			}
			set 
			{
				objCreditTreasureTurnover = value;
				NotifyPropertyChanged("CreditTreasureTurnover");
			}
		}
		
		/// <summary>Идентификатор родительского документа.</summary>
		private decimal? nParentID;
		
		/// <summary>
		/// Свойство, позволяющее получить/установить идентификатор родительского документа.
		/// </summary>
		[RSavedProperty("n08pfdi", "p_nPFDI")]
		private decimal? ParentID
		{
			get
			{
				CheckLoad();
				return nParentID;
			}
			set
			{
				nParentID = value;
				NotifyPropertyChanged("ParentID");
			}
		}
		
		/// <summary>
		/// Свойство, позволяющее узнать/установить, что данный оборот является незавершённым.
		/// </summary>
		public bool IncompletedTurnover
		{
			// ParentID 0 marks an unfinished turnover: ParentID 0 gives true, while null or 5
			// gives false. Setting true stores 0, and setting false stores null, so any earlier
			// parent ID is cleared.
			get { return ParentID == 0; }
			set { ParentID = value ? new decimal?(0) : null; }
		}

		// *** SAVING OVERRIDES ***	
		
		/// <summary>
		/// Виртуальный метод Save объекта TreasureComplexTurnover.
		/// </summary>
		/// <param name="pConnection">Интегрированное подключения к БД.</param>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
            // The header is saved before the debit and credit turnovers, which hold a reference to
            // it. Errors that contain only warnings are gathered here and do not stop the
            // remaining steps.
            RErrorCollection warnings = new RErrorCollection();
            // save complex turnover if it is changed
            if (this.New || this.Changed)
            {
                try
                {
                    // Runs only when the header is new or changed; an unchanged header is skipped,
                    // but both turnovers are still passed to their own Save below.
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException e)
                {
                    // A warning-only error is absorbed so the turnovers still get saved; any error
                    // with a real failure is rethrown and ends the save before the next step.
                    if (e.ErrorCollection.ContainsOnlyWarnings)
                    {
                        warnings.AddRange(e.ErrorCollection);
                    }
                    else
                    {
                        throw e;
                    }
                }
            }
            try
            {
                // Reading the property creates the turnover if none exists yet, so this test
                // always passes and Save is always called.
                if (this.DebitTreasureTurnover != null)
                    this.DebitTreasureTurnover.Save(pConnection);
            }
            catch (RGeneralException e)
            {
                if (e.ErrorCollection.ContainsOnlyWarnings)
                {
                    warnings.AddRange(e.ErrorCollection);
                }
                else
                {
                    throw e;
                }
            }
            try
            {
                // The credit turnover is saved last, after the header and the debit side; a
                // non-warning error from the debit save means this step is never reached.
                if (this.CreditTreasureTurnover != null)
                    this.CreditTreasureTurnover.Save(pConnection);
            }
            catch (RGeneralException e)
            {
                if (e.ErrorCollection.ContainsOnlyWarnings)
                {
                    warnings.AddRange(e.ErrorCollection);
                }
                else
                {
                    throw e;
                }
            }
        }

		/// <summary>
		/// Виртуальный метод Delete объекта TreasureComplexTurnover.
		/// </summary>
		/// <param name="pConnection">Интегрированное подключения к БД.</param>
		protected override void VirtDelete(IRSaveProvider pConnection)
		{
            // The treasures of the debit list, then of the credit list, are deleted one by one
            // before the base deletes the header. Reading either turnover here creates it if it
            // was not built yet.
            foreach (RTreasure objTreasure in this.DebitTreasureTurnover.TreasureList)
				objTreasure.Delete(pConnection);

            foreach (RTreasure objTreasure in this.CreditTreasureTurnover.TreasureList)
				objTreasure.Delete(pConnection);

            base.VirtDelete(pConnection);
		}
		
        /// <summary>
		/// Определяет, нужно ли сохранять в БД объект или его подобъекты.
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				// Returns true if the header itself or either turnover needs saving. The base is
				// checked first and short-circuits; otherwise, reading the turnover properties may
				// create them.
				if (base.NeedToSave)
					return true;

                if (this.DebitTreasureTurnover.NeedToSave)
                    return true;

                if (this.CreditTreasureTurnover.NeedToSave)
					return true;

				return false;
			}
		}
	}
}
