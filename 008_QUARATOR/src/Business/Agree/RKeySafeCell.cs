/*
 * Key safe cell record whose class attributes name the procedures for loading, saving and deleting
 * it, and pair ID, Name, the New flag and four fields with columns and parameters. Each getter
 * calls CheckLoad before returning its backing field, so reading a property can trigger a load.
 * Setters only store the value and raise no change notification. The two-argument constructor is
 * the only place that sets TypeID and the starting KeyState, and it does so only for new objects.
 */
using QUARATOR.Common;
using QUARATOR.Core;



namespace QUARATOR.Business.Agree
{
    [RSavedProcedure("SAFE_CELL2.SaveKeySafeCell", CallLoad = false)]
    [RDeleteProcedure("SAFE_CELL2.DeleteKeySafeCell")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Integer, SavedDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedure("SAFE_CELL2.GetKeySafeCell", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nOBID", "ID", LoadOraType = DbParameterType.Integer, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Integer, SavedDirection = System.Data.ParameterDirection.InputOutput, DeleteName = "p_nOBID")]
    [RSavedClassProperty("C31NAME", "p_sNAME", "Name")]
    public class RKeySafeCell : RObject

    {
        /// <summary>
        /// p_bNew goes to the base constructor; IsEnabled is stored whatever p_bNew is.
        /// </summary>
        public RKeySafeCell(bool p_bNew, bool IsEnabled)
            : base(p_bNew)
        {
            this.IsEnabled = IsEnabled;
            // Existing records keep the TypeID and KeyState they load, so these defaults apply
            // only to a new object.
            if (p_bNew)
            {
                TypeID = 165;
                KeyState = 0; // Хранятся дубликаты
            }
        }
        /// <summary>
        /// The parameterless form sets neither TypeID nor KeyState; KeyState is 0 until loaded or
        /// set.
        /// </summary>
        public RKeySafeCell() { }


        #region KeyType - TYPE
        private decimal? nKeyType;
        [RSavedProperty("C31TYPE", "p_nTYPE")]
        public decimal? KeyType
        {
            get
            {
                CheckLoad();
                return nKeyType;
            }
            set
            {               
                nKeyType = value;
            }
        }
        #endregion

        #region KeyState- STAT
        private decimal nKeyState;
        [RSavedProperty("C31STAT", "p_nSTAT")]
        public decimal KeyState
        {
            get
            {
                CheckLoad();
                return nKeyState;
            }
            set
            {               
                nKeyState = value;
            }
        }
        #endregion

        #region Flag - FLAG
        private int nFlag;
        [RSavedProperty("C31FLAG", "p_nFLAG")]
        public int Flag
        {
            get
            {
                CheckLoad();
                return nFlag;
            }
            set
            {                
                nFlag = value;
            }
        }
        #endregion

        #region ARH - ARHU
        private int nARHU;
        [RSavedProperty("C31_ARH", "p_nARHU")]
        private int ARHU
        {
            get
            {
                CheckLoad();
                return nARHU;
            }
            set
            {
                nARHU = value;
            }
        }
        #endregion

        private bool IsEnabled { get; set; }
    }
}
