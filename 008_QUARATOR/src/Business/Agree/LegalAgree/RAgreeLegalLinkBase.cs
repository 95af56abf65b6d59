/*
 * Holds one link between an agreement and a unit as three numeric values that are loaded, saved
 * and deleted through the stored procedures named in the class attributes. Each property is bound
 * by RSavedProperty to a procedure parameter (AGID, MBID, MBST, all numeric and InputOutput) and
 * also to an N44-prefixed name. Getters call CheckLoad before returning the field, so reading a
 * value on an object that is not yet loaded goes through the base loading. Setters store the value
 * and raise a change notification.
 */
using QUARATOR.Common;
using QUARATOR.Core.Collection;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Базовая роль договора с ЮЛ
    /// </summary>
    [RLoadProcedure("agreend.LoadAgreeLink", AutoAddErrorParam=false)]
    [RSavedProcedure("agreend.SaveAgreeLink", AutoAddErrorParam=false)]
    [RDeleteProcedure("agreend.DeleteAgreeLink", AutoAddErrorParam=false)]
    public class RAgreeLegalLinkBase : RBaseObject
    {
        #region Поля и конструкторы
        private decimal _agid;
        private decimal _mbid;
        private decimal? _mbst;

        /// <summary>
        /// Leaves Agid and Mbid at 0 and Mbst at null until they are loaded or set.
        /// </summary>
        public RAgreeLegalLinkBase() { }

        /// <summary>
        /// Passes true to the base and writes the fields directly, bypassing the setters, so no
        /// change notifications are raised. Mbst arrives as a non-nullable decimal, so a link built
        /// this way always has a status value.
        /// </summary>
        public RAgreeLegalLinkBase(decimal AgreeId, decimal MbidId, decimal Mbst)
            : base(true)
        {
            _agid = AgreeId;
            _mbid = MbidId;
            _mbst = Mbst;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// ID Агреа
        /// </summary>
        [RSavedProperty("AGID", "AGID", LoadOraType = DbParameterType.Number, SavedOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.InputOutput, SavedDirection = System.Data.ParameterDirection.InputOutput, DeleteOraType = DbParameterType.Number, DeleteName = "AGID")]
        [RSavedProperty("N44AGID", "")]
        public decimal Agid
        {
            get
            {
                CheckLoad();
                return _agid;
            }
            set
            {
                _agid = value;
                RaisePropertyChanged(()=>Agid);
            }
        }

        /// <summary>
        /// ID юнита
        /// </summary>
        [RSavedProperty("MBID", "MBID", LoadOraType = DbParameterType.Number, SavedOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.InputOutput, SavedDirection = System.Data.ParameterDirection.InputOutput, DeleteOraType = DbParameterType.Number, DeleteName = "MBID")]
        [RSavedProperty("N44MBID", "")]
        public decimal Mbid
        {
            get
            {
                CheckLoad();
                return _mbid;
            }
            set
            {
                _mbid = value;
                RaisePropertyChanged(()=>Mbid);
            }
        }


        /// <summary>
        /// Unlike Agid and Mbid this value is nullable, so a loaded or default-constructed link may
        /// carry no status.
        /// </summary>
        [RSavedProperty("MBST", "MBST", LoadOraType = DbParameterType.Number, SavedOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.InputOutput, SavedDirection = System.Data.ParameterDirection.InputOutput, DeleteOraType = DbParameterType.Number, DeleteName = "MBST")]
        [RSavedProperty("N44MBST", "")]
        public decimal? Mbst
        {
            get
            {
                CheckLoad();
                return _mbst;
            }
            set
            {
                _mbst = value;
                RaisePropertyChanged(()=>Mbst);
            }
        }

        #endregion

    }
}
