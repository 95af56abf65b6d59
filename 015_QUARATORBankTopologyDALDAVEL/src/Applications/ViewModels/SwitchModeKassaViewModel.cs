/*
 * Loads a list of cash desks lazily and saves their modes back as XML. The first read of KassaColl
 * runs a GetKassesXmlList query built from the activity's department list, limiting status and
 * limiting mode. It parses the query's nRET text as a DepRowSet and calls SetMOD on each row as it
 * is added. The SetNewMode command asks for Yes/No confirmation; on Yes, SaveKassaColl writes each
 * row's ID, NAME and GetMOD value into a ROWSET/ROW document, saves it through SaveKassesXmlList
 * and then finishes the form with OnOkCommand.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Forms.Columns;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;
using System.Windows.Input;
using System.Windows.Forms;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class SwitchModeKassaViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The passed activity cast to SwitchModeKassaActivity, or null if the cast fails, in which
        /// case the first read of KassaColl throws when it reads the activity's values.
        /// </summary>
        private SwitchModeKassaActivity activity = null;
        /// <summary>
        /// A null value means the list is not loaded yet, so assigning null through KassaColl
        /// forces the query to run again on the next read.
        /// </summary>
        public List<RKassa> kassaColl = null;
        
           
        #region Конструкторы
        public SwitchModeKassaViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;   // не спрашивать подтверждения при закрытии

            this.activity = activity as SwitchModeKassaActivity;
        }
        #endregion

        #region Свойства
        public List<RKassa> KassaColl
        {
            get
            {
                if (kassaColl == null)
                {
                    // Each argument is the Value of an activity wrapper, so those wrappers must be
                    // set before the list is first read.
                    GetKassesXmlList f = new GetKassesXmlList(this.activity.ListOfDepartments.Value, this.activity.LimitingStatus.Value, this.activity.LimitingMode.Value);
                    f.Execute();
                    DepRowSet rs = new DepRowSet();
                    XmlSerializer s = new XmlSerializer(rs.GetType());
                    // nRET must hold XML in DepRowSet's serialized shape, otherwise Deserialize
                    // throws.
                    rs = (DepRowSet)s.Deserialize(new StringReader(f.nRET));
                    kassaColl = new List<RKassa>();
                    // An empty Rows array yields an empty list, which is cached like any other
                    // result.
                    for (int i = 0; i < rs.Rows.Length; i++)
                    {
                        rs.Rows[i].SetMOD();
                        kassaColl.Add(rs.Rows[i]);
                    }
                }
                return kassaColl;
            }
            set { kassaColl = value; }
        }
        #endregion

        #region Методы

       
        /// <summary>
        /// Reading KassaColl here triggers the load if nothing was read before; for example, one
        /// row with ID 5 produces ROWSET containing one ROW with ID "5", its NAME and its MOD
        /// value.
        /// </summary>
        public void SaveKassaColl()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ROWSET");
            for (int i = 0; i < KassaColl.Count; i++)
            {
                XmlElement elRow = doc.CreateElement("ROW");
                XmlElement elId = doc.CreateElement("ID");
                elId.InnerText = Convert.ToString(KassaColl[i].ID);
                elRow.AppendChild(elId);
                XmlElement elName = doc.CreateElement("NAME");
                elName.InnerText = Convert.ToString(KassaColl[i].NAME);
                elRow.AppendChild(elName);
                XmlElement elMod = doc.CreateElement("MOD");
                elMod.InnerText = Convert.ToString(KassaColl[i].GetMOD());
                elRow.AppendChild(elMod);

                root.AppendChild(elRow);
            }
            // The root is attached only after all rows are built, so the document has a single
            // ROWSET element.
            doc.AppendChild(root);
            SaveKassesXmlList s = new SaveKassesXmlList(doc.OuterXml);
            s.Execute(REnvironment.Current.SaveProviderPool.GetProvider());
            // This runs only after the save call returns, so an exception from Execute leaves the
            // form open.
            this.OnOkCommand();
        }

        #endregion

        private ICommand _SetNewMode;
        public ICommand SetNewMode
        {
            get
            {
                if (_SetNewMode == null)
                {
                    // The command is created on the first read and the same instance is returned
                    // afterwards.
                    _SetNewMode = new QUARATOR.Core.RDelegateCommand(new Action<object>(this.ChangeSetNewMode), new Func<object, bool>(this.CanSetNewMode));
                }
                return _SetNewMode;
            }
        }

        public bool CanSetNewMode(object param)
        {
            return true;
        }

        private void ChangeSetNewMode(object param)
        {
            // Only a Yes answer saves; No leaves the list and the form unchanged.
            DialogResult dialogResult = MessageBox.Show("Вы уверены что хотите сохранить изменения?", "Подтвердить сохранение", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                SaveKassaColl();
            }
        }

    }

}
