/*
 * Card design business object whose load, save and delete go through the stored procedures named
 * in its attributes. The class-level attributes map DesignCode, DesignName and State to ID, Name
 * and ApplicationStateID, and TreasureId adds one more saved column. XML export and import are
 * handed to RCardDesignXML, which reads the XML by this object's ID and saves incoming XML through
 * a database service.
 */
using System.Data;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using System.Xml;
using QUARATOR.Core;

namespace QUARATOR.Card.Model.Implementation
{
    [RLoadProcedure("rcard_net.CardDesing_Load", ThisOnly = true)]
    [RSavedClassProperty("", "IsNew", "New")]
    [RSavedProcedure("rcard_net.CardDesing_Save", ThisOnly = true)]
    [RDeleteProcedure("rcard_net.CardDesing_Delete", ThisOnly = true)]

    [RSavedClassProperty("DisingCode", "DesignCode", "ID",
                    LoadOraType = DbParameterType.Number,
                    LoadDirection = ParameterDirection.Input,
                    SavedOraType = DbParameterType.Number,
                    SavedDirection = ParameterDirection.InputOutput,
                    DeleteName = "DesignCode",
                    DeleteOraType = DbParameterType.Number)]
    [RSavedClassProperty("B19DESN", "DesignName", "Name")]
    [RSavedClassProperty("B19STAT", "State", "ApplicationStateID")]
    public class RCardDising :
        ROverloadedOnServerBussinessObject<CardDesingStates>,
        ICardDising

    {
        #region ICardDising Members

        private decimal treasureId;

        [RSavedProperty("B19TRID", "TreasureId")]
        public decimal TreasureId
        {
            // Calls CheckLoad before returning the field; the setter does not call it.
            get
            {
                this.CheckLoad();
                return this.treasureId;
            }
            set
            {
                this.treasureId = value;
                this.NotifyPropertyChanged(() => this.TreasureId);
                this.NotifyPropertyChanged("Changed");
            }
        }

        #endregion

        public RCardDising()
            : base()
        {
        }
        public RCardDising(decimal ID)
            : base(ID)
        {
        }

        public RCardDising(bool IsNew)
            : base(IsNew)
        {
        }
        public RCardDising(bool IsNew, string Name)
            : base(IsNew)
        {
            this.Name = Name;
        }


        /// <summary>
        /// The type ID is set first so that it is already in place when base.Initialize runs.
        /// </summary>
        protected override void Initialize()
        {
            this.SetTypeID(RObjectStandardTypes.CardDesign);
            base.Initialize();
        }

        protected override string GetXML()
        {
            RCardDesignXML obj = new RCardDesignXML(this);
            return obj.GetXMLClobContent();
        }

        /// <summary>
        /// Returns the key reported by the XML save service. What gets saved is the node passed in,
        /// not this object's current fields.
        /// </summary>
        protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            RCardDesignXML obj = new RCardDesignXML(this);
            return obj.SaveFromXML(loadedFromXMLDocument, pConnection);
        }
    }
}
