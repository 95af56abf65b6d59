/*
 * Represents a client as it stood at one history cut, identified by HTID. The load procedure is
 * bound with ThisOnly and takes HTID as input, and HistoryID is set to it after loading. Identity
 * documents, contact info and addresses are replaced by historical collections for the same cut,
 * each built once and kept in a field. PodFT finds the RPodFT cut that matches this cut's change
 * date and remembers the attempt, so the search runs once even when nothing is found.
 */
using System;
using ParameterDirection = System.Data.ParameterDirection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Data;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Address;

namespace QUARATOR.Business.Client
{
    [RLoadProcedure("H_PERSON.getPersonCRS", ThisOnly = true)]
    [RSavedClassProperty("N31CLID", "", "ID")]   
    [RSavedClassProperty("P_nHTID", "", "HTID", LoadOraType = DbParameterType.Number, LoadDirection= ParameterDirection.Input)]    
    public class RClientCutOfHistory : RClient
    {        
        private Decimal objHTID;
        private RObject objClient;
        private RClientIdentDocCollection objIdentDocs;
        private RContactInfoCollection objContactInfoCollection;
        private RAddressCollection objAddresses;
        private RPodFTCutOfHistory objPodFT;
        private Boolean tryGetPodFT = false;
   
        public RClientCutOfHistory(Decimal htid)
        {
            // HTID is stored before any load because the class attribute binds it as the P_nHTID
            // load input.
            HTID = htid;
        }
        
        protected override void VirtLoad(IRSaveProvider pConnection)
        {            
            base.VirtLoad(pConnection);
            base.HistoryID = HTID;
        }

        private Decimal HTID
        {
            get
            {
                CheckLoad();

                return objHTID;
            }
            set
            {
                objHTID = value;
            }
        }

        /// <summary>
        /// Builds a reference object holding this client's ID and TypeID once. The historical
        /// contact-info and address lookups use it as their owner.
        /// </summary>
        private RObject Client
        {
            get
            {
                CheckLoad();

                if (objClient == null)
                {
                    objClient = new RObject(true);
                    ((RObjectReference)objClient).ID = this.ID;
                    ((RObjectReference)objClient).TypeID = base.TypeID;
                }

                return objClient;
            }
        }
        
        public override RClientIdentDocCollection IdentDocs
        {
            get
            {
                CheckLoad();

                if (objIdentDocs == null)
                    objIdentDocs = RClientIdentDocCollection.GetObjectHistoricalCollection(HTID);

                return objIdentDocs;
            }
        }

        public override RContactInfoCollection ContactInfoCollection
        {
            get
            {
                if (objContactInfoCollection == null)
                    objContactInfoCollection = RContactInfoCollection.GetObjectHistoricalCollection(this.Client, HTID);

                return objContactInfoCollection;
            }
        }

        public override RAddressCollection Addresses
        {
            get
            {
                CheckLoad();

                if (objAddresses == null)
                    objAddresses = RAddressCollection.GetObjectHistoricalCollection(this.Client, HTID);

                return objAddresses;
            }
        }
        
        public override RPodFT PodFT
        {
            get
            {
                CheckLoad();
                // tryGetPodFT makes the search run at most once; if no cut is found, later reads
                // return null without repeating the lookups.
                if (objPodFT == null && !tryGetPodFT)
                {
                    //ищем на какой день необходимо было совершить срез распоряжений по фиксированным тарифам
                    RPodFT objTmp = new RPodFT(this);
                    objTmp.New = true;
                    RCutOfHistory objHT = new RCutOfHistory(this.HTID);
                    // A temporary new RPodFT for this client and this cut's ChangeDate select the
                    // matching cut, and that cut's ID becomes the history id of the
                    // RPodFTCutOfHistory.
                    RCutOfHistory objSrezOnDate = RCutOfHistory.GetObjectCutOfHistoryOnDateTime(objTmp, objHT.ChangeDate.Value);
                    if (objSrezOnDate != null)
                    {
                        objPodFT = new RPodFTCutOfHistory(objSrezOnDate.ID, this);
                    }

                    tryGetPodFT = true;
                }

                return objPodFT;
            }
        }


    }


}
