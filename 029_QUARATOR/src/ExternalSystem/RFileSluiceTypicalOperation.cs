/*
 * Links a file sluice setting to a typical operation, loaded through FILE_SLUICE.GetY06_CRS with
 * both IDs as input parameters. Each side is held as a raw ID saved to a y06 column and as an
 * object resolved from that ID on first read.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.LegalPayment.Common;

namespace QUARATOR.ExternalSystem
{
    [RDeleteProcedure("DUMMY", AutoAddErrorParam = false)]
    [RLoadProcedure("FILE_SLUICE.GetY06_CRS", AutoAddErrorParam = false)]
    [RSavedProcedure("DUMMY")]
    public class RFileSluiceTypicalOperation : RBaseObject
    {
        decimal? _Stfl;
        decimal? _Optp;

        RFileSluiceSetting _Sluice;
        RTypicalOperation _TypicalOperation;

        public RFileSluiceTypicalOperation() { }

        [RSavedProperty("p_nSTFL", LoadDirection = ParameterDirection.Input)]
        [RSavedProperty("y06stfl")]
        private decimal? Stfl
        {
            get
            {
                CheckLoad();
                return _Stfl;
            }
            set
            {
                _Stfl = value;
                RaisePropertyChanged<decimal?>(() => Stfl);
                // Changing the ID clears the cached sluice, so the next Sluice read resolves the
                // setting for the new ID.
                _Sluice = null;
                RaisePropertyChanged<RFileSluiceSetting>(() => Sluice);
            }
        }

        public RFileSluiceSetting Sluice
        {
            get
            {
                CheckLoad();
                if ((_Sluice == null) && (Stfl != null))
                {
                    _Sluice = RFileSluiceSettingCollectionPull.GetByID(Stfl.Value);
                }
                return _Sluice;
            }
            set
            {
                _Sluice = value;
                // Going through Stfl clears _Sluice, so the given object is assigned again
                // afterwards. Without this second assignment, the next read would reload the
                // setting by ID instead of returning this object.
                Stfl = _Sluice == null ? null : (decimal?)_Sluice.ID;
                _Sluice = value;
                RaisePropertyChanged<RFileSluiceSetting>(() => Sluice);
            }
        }


        [RSavedProperty("p_nOPTP", LoadDirection = ParameterDirection.Input)]
        [RSavedProperty("y06optp")]
        private decimal? Optp
        {
            get
            {
                CheckLoad();
                return _Optp;
            }
            set
            {
                _Optp = value;
                RaisePropertyChanged<decimal?>(() => Optp);
                _TypicalOperation = null;
                RaisePropertyChanged<RTypicalOperation>(() => TypicalOperation);
            }
        }

        public RTypicalOperation TypicalOperation
        {
            get
            {
                CheckLoad();
                if ((_TypicalOperation == null) && (Optp != null))
                {
                    // Optp is a decimal while GetOperation takes a long. Convert.ToInt64 rounds
                    // any fractional part.
                    _TypicalOperation = RTypicalOperation.GetOperation(Convert.ToInt64(Optp.Value));
                }
                return _TypicalOperation;
            }
            set
            {
                _TypicalOperation = value;
                // Same order as the Sluice setter: the Optp setter nulls _TypicalOperation, so the
                // value is restored after it.
                Optp = _TypicalOperation == null ? null : (decimal?)_TypicalOperation.ID;
                _TypicalOperation = value;
                RaisePropertyChanged<RTypicalOperation>(() => TypicalOperation);
            }
        }
    }
}
