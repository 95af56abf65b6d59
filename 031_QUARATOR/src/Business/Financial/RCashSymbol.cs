/*
 * Represents a cash symbol with a code, a name and a direction that marks it as allowing income
 * (1) or withdrawal (2). Symbols come either from a database record, where VirtLoad derives a
 * numeric ID from the direction and code, or from memory through SetID.
 * RBaseTypicalOperationDocument builds its valuta cash symbol list the second way. Two symbols are
 * equal when their code and name match without regard to case; the ID plays no part.
 */
using System;
using System.ComponentModel;
using System.Data;

using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Financial
{
	// *** class RCashSymbol ****************************************************
	
    [RSavedClassProperty("CLDS", "Name")]
    [RBusinessFactoryCacheable]
    public class RCashSymbol : RObject, ICashSymbol
	{
		#region Fields

        /// <summary>
        /// Shared instance that Empty creates on first use.
        /// </summary>
        static RCashSymbol g_Empty = null;

		#endregion
		
		#region Constructors

        public RCashSymbol()
        { }
		
		#endregion

		#region Properties

        /// <summary>
        /// Возвращает пустой объект.
        /// </summary>
        public static RCashSymbol Empty
        {
            get
            {
                Type getterClassType = typeof(RCashSymbol);
                // Double-checked locking on the type object. The outer test skips the lock once
                // the instance exists. The inner test stops two threads that both passed the outer
                // test from each creating an instance.
                if (g_Empty == null)
                {
                    lock (getterClassType)
                    {
                        if (g_Empty == null)
                        {
                            g_Empty = new RCashSymbol();

                            g_Empty._IsLoad = true;

                            g_Empty.Code = String.Empty;
                            g_Empty.Name = "<Нет>";
                        }
                    }
                }
                return g_Empty;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Automatic loading is turned off for every cash symbol. Values come from the record
            // given to VirtLoad or from direct assignment.
            this.DisableAutoLoad = true;
        }

        /// <summary>
        /// Lets other classes in the assembly assign an ID to symbols built in memory.
        /// </summary>
        internal void SetID(decimal ID)
        {
            base.SetID(ID);
        }

        /// <summary>
        /// Возвращает валютный символ в виде единой строки.
        /// Код + Наименование.
        /// </summary>
        public string Description
        {
            get
            {
                // For example, Code "01" and Name "Cash" give "01 - Cash". A blank code gives the
                // name alone.
                if (!string.IsNullOrWhiteSpace(this.Code))
                {
                    return this.Code + " - " + this.Name;
                }
                return this.Name;
            }
        }
        /// <summary>
        /// Возвращает или задает код валютного символа.
        /// </summary>
        [RSavedProperty("CSTK")]
        public string Code
        {           
            // Never returns null.
            get { return m_Code ?? string.Empty; }
            set
            {
                m_Code = value;
                NotifyPropertyChanged(() => this.Code);
            }
        }

        private string m_Code;
		
		
		#endregion

        [RSavedProperty("CNMK")]
        private int Direction { get; set; }
        /// <summary>
        /// Можно ли зачислить валюту на вклад(1)=true
        /// </summary>
        public bool IsCanIncome
        {
            get { return this.Direction == 1; }
        }

        /// <summary>
        ///  Можно ли обналичить валюту со вклада(2)=true
        /// </summary>
        public bool IsCanWithdraw
        {
            get { return this.Direction == 2; }
        }

        protected override void VirtLoad(System.Data.IDataRecord rec)
        {
            base.VirtLoad(rec);
            
            // The ID is parsed from the direction followed by the code. For example, Direction 1
            // and Code "23" form "123", which gives ID 123.
            int iID = Code.GetHashCode();
            int.TryParse(this.Direction + this.Code, out iID);
            SetID(iID);
        }


        public override bool Equals(object p_objCashSymbol)
        {
            if (p_objCashSymbol == null)
                return false;

            RCashSymbol objCashSymbol = p_objCashSymbol as RCashSymbol;
            if (objCashSymbol == null)
                return false;

            if (Object.ReferenceEquals(this, objCashSymbol))
                return true;

            // Auto-loading is switched off on both objects while Code and Name are compared. Each
            // object's earlier DisableAutoLoad value is restored on both the equal and the unequal
            // return.
            bool bDisableAutoLoad   = DisableAutoLoad;
            bool bReverseDisableAutoLoad = objCashSymbol.DisableAutoLoad;

            DisableAutoLoad = true;
            objCashSymbol.DisableAutoLoad = true;

            if (this.Code.ToUpper() == objCashSymbol.Code.ToUpper()
                && this.Name.ToUpper() == objCashSymbol.Name.ToUpper())
            {
                DisableAutoLoad = bDisableAutoLoad;
                objCashSymbol.DisableAutoLoad = bReverseDisableAutoLoad;

                return true;
            }

            DisableAutoLoad = bDisableAutoLoad;
            objCashSymbol.DisableAutoLoad = bReverseDisableAutoLoad;

            return false;
        }

       
	}
	
}
