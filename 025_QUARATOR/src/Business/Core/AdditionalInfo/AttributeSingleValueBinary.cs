/*
 * Holds one binary attribute value whose bytes are stored apart from the info row that carries its
 * file name and binary code (ValueID). Loading from a record reads only that row, or the raw table
 * column when there is no info realization, and the bytes are fetched lazily on the first read of
 * the value. Assigning bytes clones them and sets a changed flag. On save, that flag decides
 * whether the bytes are written after the info row is inserted or updated. XML round-trips carry
 * the file name as text and the bytes as a Base64 CDATA section.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Business.Core.AdditionalInfo
{
    /// <summary>
    /// Атрибут с одиночным бинарным значением.
    /// </summary>
    internal class AttributeSingleValueBinary : AttributeSingleValue, IAttributeBinaryValue
    {
        #region Fields
        /// <summary>
        /// Set when SetValue stores new bytes and cleared after a load or lazy fetch, so fetched
        /// bytes are never written back. While it is set, GetValue does not fetch, so a null
        /// assigned by the caller is not replaced by the stored blob.
        /// </summary>
        bool m_ByteArrayChanged;

        string m_FileName;

        /// <summary>
        /// Emptiness is kept apart from the value because the bytes may not be loaded yet. It comes
        /// from a null MCOD, a DBNull or zero-length column, or a fetched or assigned zero-length
        /// array.
        /// </summary>
        bool m_IsEmpty;
        #endregion


        #region .ctor
        /// <summary>
        /// Создает экземпляр с одиночным значением
        /// </summary>
        /// <param name="pOwner"></param>
        /// <param name="pAttribute"></param>
        /// <param name="pParentAttributeValue"></param>
        internal AttributeSingleValueBinary(IObjectReference pOwner, IAttribute pAttribute, AttributeValue pParentAttributeValue) :
            base(pOwner, pAttribute, pParentAttributeValue)
        {
        } 
        #endregion

        #region Inherits
        /// <summary>
        /// Инициализация для нового значения
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // A new value starts empty, so saving it before anything is assigned goes down the
            // delete path.
            m_IsEmpty = true;
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            m_IsEmpty = false;
            int i = -1;
            // The B88INFO ordinal is looked up only for attributes with an info realization;
            // otherwise i stays -1 and the table-column branch runs.
            if (Attribute.IsHasDopInfoRealization)
            {
                i = reader.GetOrdinal("B88INFO");
            }
            if (i >= 0)
            {
                // The B88INFO text becomes FileName at the end of this branch, after RECN, PRCN
                // and ValueID are read.
                string lS = reader.GetString(i);
                //RECN
                i = reader.GetOrdinal("B88RECN");
                RECN = reader.IsDBNull(i) ? 0 : reader.GetInt32(i);
                //PRCN
                i = reader.GetOrdinal("B88PRCN");
                PRCN = reader.IsDBNull(i) ? 0 : reader.GetInt32(i);
                //MCOD
                i = reader.GetOrdinal("B88MCOD");
                // A null MCOD means no stored binary, so the value is marked empty and GetValue
                // will not call the load service.
                if (reader.IsDBNull(i))
                {
                    ValueID = null;
                    m_IsEmpty = true;
                }
                else
                {
                    ValueID = reader.GetInt64(i);
                }
                FileName = lS;
            }
            else
            {
                m_IsEmpty = true;
                // The column name is "A" followed by the attribute ID; for example, ID 42 gives
                // "A42".
                string lS = "A" + Convert.ToString(Convert.ToInt64(((IBDObjectReference)Attribute).ID));
                // The realizations only gate the lookup. The column name is the same for each one,
                // so the first table-field realization whose ordinal is found decides.
                foreach (IAttributeRealization iAttributeRealization in Attribute.Realizations)
                {
                    IAttributeRealizationTableField iAttributeRealizationTableField = iAttributeRealization as IAttributeRealizationTableField;
                    if (iAttributeRealizationTableField != null)
                    {
                        i = reader.GetOrdinal(lS);
                        if (i >= 0)
                        {
                            ValueInternal = reader[i];
                            byte[] lBytes = reader[i] as byte[];
                            // A DBNull or a zero-length array counts as empty; any other non-null
                            // value counts as filled.
                            m_IsEmpty = reader.IsDBNull(i) || (lBytes != null && lBytes.LongLength == 0);
                            break;
                        }
                    }
                }
            }
            // Freshly loaded data is treated as unchanged.
            m_ByteArrayChanged = false;
            IsLoadedFromSerializedValue = true;
            if (Owner.IsEditMode)
            {
                SetDinProp();
            }
        }

        protected override object GetValue()
        {
            // The value is checked without the lock, then checked again inside Lock() in case
            // another caller fetched the bytes in the meantime.
            object lO = base.GetValue();
            if (lO == null && !m_ByteArrayChanged)
            {
                using (Lock())
                {
                    lO = base.GetValue();
                    if (lO == null && !m_ByteArrayChanged)
                    {
                        RDopInfoLoadBinaryValueService ls;
                        // A fetch needs a positive code and a non-empty value; for example, a
                        // ValueID of null or 0 returns null without calling the service.
                        if (ValueID.HasValue && ValueID.Value > 0 && !IsEmpty)
                        {
                            ls = new RDopInfoLoadBinaryValueService(ValueID.Value);
                            ls.Execute();
                            InternalSetValue(ls.Blob);
                            // The flag is reset because InternalSetValue stored fetched bytes, not
                            // an edit.
                            m_ByteArrayChanged = false;
                            if (ls.Blob == null || ls.Blob.LongLength == 0)
                            {
                                m_IsEmpty = true;
                            }
                        }
                    }
                }
                // The value is read again after the lock so that whatever is stored now is
                // returned.
                lO = base.GetValue();
            }
            return lO;
        }

        protected override void SetValue(object val)
        {
            byte[] lBArray = null;
            bool bValid = true;
            // A null clears the file name and stores null. A non-byte[] value is rejected with an
            // error protocol message, and the stored value is left as it was.
            if (val == null)
            {
                FileName = string.Empty;
            }
            else
            {
                lBArray = val as byte[];
                if (lBArray == null)
                {
                    bValid = false;
                }
            }
            if (bValid)
            {
                object lO = null;
                if (lBArray != null)
                {
                    // The value is cloned so that later changes to the caller's array do not alter
                    // the stored bytes.
                    lO = lBArray.Clone();
                }
                base.SetValue(lO);
                m_ByteArrayChanged = true;
                // An assigned new byte[0] is marked empty, so VirtSave deletes the stored binary
                // instead of saving it.
                m_IsEmpty = lBArray == null || lBArray.LongLength == 0;
            }
            else
            {
                string lS = string.Format("Метаданные: Для атрибута '{0}' типа '{1}' невозможно преобразовать значение '{2}' к типу Byte[]", Attribute.Name, Attribute.TypeDeclaration.Name, val);
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, lS);
            }
        }

        internal bool IsChangedInternal()
        {
            return m_ByteArrayChanged;
        }

        protected override bool IsChanged()
        {
            // The value counts as changed if the base reports a change or new bytes were assigned.
            return base.IsChanged() || IsChangedInternal();
        }

        /// <summary>
        /// The file name is returned whatever val is; the bytes travel separately, through the
        /// binary save service or the CDATA section.
        /// </summary>
        protected override string GetSerializedValueForValue(object val)
        {
            return FileName;
        }
        #endregion

        #region Props
        public string FileName
        {
            get
            {   
                string lS = String.Empty;
                // Reading takes the owner lock and runs CheckLoad first, so a read triggers
                // loading. The setter does neither.
                lock(Owner)
                {
                    CheckLoad();
                    lS = m_FileName;
                }
                return lS;
            }
            set
            {  
                m_FileName = value;
                NotifyPropertyChanged(() => FileName);
            }            
        }

        public override bool IsEmpty
        {
            get
            {
                bool lB = false;
                lock(Owner)
                {
                    CheckLoad();
                    lB = m_IsEmpty;
                }
                return lB;
            }
        }
        #endregion

        #region Xml Serialaze
        protected override void VirtLoadFromXML(XmlNode node)
        {
            foreach (XmlNode innerNode in node.ChildNodes)
            {
                // A text node holds the file name or binary code and goes through
                // LoadFromSerializedValue.
                if (innerNode is XmlText)
                {
                    // Присылается либо числовой аттрибут код бинарника, либо имя файла
                    LoadFromSerializedValue(innerNode.InnerText);
                    if (Owner.IsEditMode)
                    {
                        SetDinProp();
                    }
                    continue;
                }
                XmlCDataSection lC = innerNode as XmlCDataSection;
                if (lC != null)
                {
                    // The CDATA holds Base64 text. InternalSetValue leaves m_ByteArrayChanged
                    // untouched.
                    byte[] lByte = Convert.FromBase64String(lC.Value);
                    this.InternalSetValue(lByte);
                    m_IsEmpty = lByte == null || lByte.LongLength == 0;
                }
            }
        }
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode mainNode = base.VirtAppendToXML(parent);
            // Reading Value may trigger the lazy fetch in GetValue. A null or zero-length array
            // adds no CDATA.
            byte[] lVal = (byte[])Value;
            long lI = 0;
            if (lVal != null && lVal.LongLength != lI)
            {
                string lPropertyValue = Convert.ToBase64String(lVal);
                XmlDocument lRoot = parent.OwnerDocument;
                XmlCDataSection cdata = lRoot.CreateCDataSection(lPropertyValue);
                mainNode.AppendChild(cdata);
            }
            return mainNode;
        }       
        #endregion

        #region Save
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (New || Changed)
            {
                // An empty new or changed value removes the stored binary and ends the save here.
                if (IsEmpty)
                {
                    VirtDelete(pConnection);
                    return;
                }
                IAttributeRealizationDopInfo lR = Attribute.DopInfoRealization;
                if (lR != null)
                {
                    string lS = GetSerializedValue();
                    RDopInfoValueInsertService lISave = null;
                    bool bInsert = false;
                    if (New)
                    {
                        bInsert = true;
                        lISave = new RDopInfoValueInsertService(Owner, lR, lS, bInsert, false);
                    }
                    else
                    {
                        // A known ValueID means the existing row is updated under that MCOD;
                        // without one, a row is inserted.
                        bInsert = !ValueID.HasValue;
                        lISave = new RDopInfoValueInsertService(Owner, lR, lS, bInsert, false);
                        if (!bInsert)
                        {
                            if (ValueID.HasValue)
                            {
                                lISave.MCOD = ValueID.Value;
                            }
                        }
                    }
                    if (IsEmpty)
                    {
                        if(ValueID.HasValue)
                        {
                            lISave.NewMCOD = 0;
                            lISave.MCOD = null;
                            RDopInfoBinaryValueDeleteService lD = new RDopInfoBinaryValueDeleteService(ValueID.Value);
                            lD.Execute(pConnection);
                        }                        
                    }
                    lISave.RECN = (int)RECN;
                    lISave.PRCN = (int)PRCN;
                    lISave.Execute(pConnection);
                    // The MCOD left on the service after it runs becomes the value's code. For
                    // example, an insert returning 17 means changed bytes are then saved under 17.
                    this.ValueID = lISave.MCOD;
                    decimal lMCOD = (decimal)(ValueID ?? 0);
                    // The bytes are written only when a code exists and they were assigned since
                    // the last load, which avoids rewriting an unchanged blob.
                    if ((lMCOD != 0) && m_ByteArrayChanged)
                    {
                        RDopInfoBinaryValueSaveService lSv = new RDopInfoBinaryValueSaveService((byte[])Value, lMCOD, false);
                        lSv.Execute(pConnection);
                    }
                }
            }
        }
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // Only a value that is already stored can have a binary to remove; the base delete
            // runs in every case.
            if (!New)
            {
                IAttributeRealizationDopInfo lR = Attribute.DopInfoRealization;
                if (lR != null)
                {
                    if (this.ValueID.HasValue)
                    {
                        RDopInfoBinaryValueDeleteService lD = new RDopInfoBinaryValueDeleteService(ValueID.Value);
                        lD.Execute(pConnection);
                    }
                }
            }
            base.VirtDelete(pConnection);
        }
        #endregion        
    }
}
