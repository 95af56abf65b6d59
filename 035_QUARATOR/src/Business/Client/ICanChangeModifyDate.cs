/*
 * Contract for objects whose modification date is set through a save provider.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Client
{
    public interface ICanChangeModifyDate
    {
        void UpdateModifyDate(IRSaveProvider pConnection, DateTime modifyDate);
    }
}
