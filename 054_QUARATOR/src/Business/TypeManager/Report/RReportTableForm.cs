/*
 * Table form of a report whose columns are described by an instruction collection built from the
 * report's columns. The collection is created lazily, follows additions and removals in the
 * report's column list, and is serialized into the Xml part of the form on save. On load it is
 * restored from that XML, falling back to a default set built from all non-deleted columns when
 * the XML is blank or unreadable. A committed save clears the change flag; a rollback only
 * detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Interfaces;
using QUARATOR.Interfaces.Repository;
using QUARATOR.Print;
using QUARATOR.Unity.Core;
using QUARATOR.Unity.Services;
using QUARATOR.View.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Report;


namespace QUARATOR.Business.TypeManager.Report
{
    public class RReportTableForm : RReportXamlForm
	{
		/// <summary>
		/// Backing store for InstructionCollection; it is null until first read or until loaded
		/// from XML.
		/// </summary>
		protected RColumnXamlBildingInstructionCollection _columnReferencesCollection;
		/// <summary>
		/// Cached export-format list, created empty on first read.
		/// </summary>
		private ReadOnlyCollection<QUARATOR.Reports.RAvailableExportFormats> _availableExportFormats;


        #region Свойства
        /// <summary>
        /// Коллекция инструкций по генерации столбца формы таблицы
        /// </summary>
        public RColumnXamlBildingInstructionCollection InstructionCollection
		{
			get
			{
				// First access builds the defaults and subscribes to them, so later adds, removes
				// and clears set the change flag read by NeedToSave.
				if (_columnReferencesCollection == null)
				{
					_columnReferencesCollection = GetDefaultInstruction();
					_columnReferencesCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(columnReferencesCollection_CollectionChanged);
				}
				return _columnReferencesCollection;
			}
		}
		/// <summary>
		/// Направление таблицы \ колонок таблицы
		/// </summary>
		[RSavedProperty("", "DirectionAdditionalPropery")]
		public DirectionMode DirectionAdditionalPropery
		{
			get
			{
				return InstructionCollection.DirectionAdditionalPropery;
			}
			set
			{
				// The value is kept on the instruction collection rather than in a field. Reading
				// or setting it can therefore create the default instruction set, and loading a
				// new collection from XML brings that collection's own value.
				InstructionCollection.DirectionAdditionalPropery = value;
				NotifyPropertyChanged(() => DirectionAdditionalPropery);
			}
		}
		#endregion

        #region Конструкторы
		public RReportTableForm(CydaLixReport report):base(report)
		{
			IsXamlTable = true;
			Using=FormUsing.Table;
            // Without a report, no column subscription is made.
            if (report != null)
            {
                report.Columns.CollectionChanged += Columns_CollectionChanged;
            }
		}

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each new column gets an instruction. Removed columns are matched by name, and a name
            // with no instruction is ignored.
            if (e.NewItems != null)
            {
                foreach (RReportColumn columnn in e.NewItems)
                {
                    RXamlBildingInstruction<RReportColumn> instruction = new RColumnXamlBildingInstruction(columnn);
                    InstructionCollection.Add(instruction);
                }

            }
            if (e.OldItems != null)
            {
                foreach (RReportColumn columnn in e.OldItems)
                {
                   RXamlBildingInstruction<RReportColumn> instruction= InstructionCollection.Find(columnn.Name);
                   if (instruction != null)
                   {
                       InstructionCollection.Remove(instruction);
                   }
                }
            }
        }
        #endregion
		#region Методы
        /// <summary>
        /// Замена инструкции на дефолтную
        /// </summary>
        public void MadeNewInstruction()
        {
            // Replaces the contents in place rather than the collection object, so subscriptions
            // already attached to it stay in effect.
            InstructionCollection.Clear();
            InstructionCollection.AddRange(GetDefaultInstruction());
        }
        /// <summary>
        /// Получить инструкцию по умолчанию
        /// </summary>
        /// <returns>Дефолтная инструкция</returns>
        public RColumnXamlBildingInstructionCollection GetDefaultInstruction()
        {
            RColumnXamlBildingInstructionCollection reference = new RColumnXamlBildingInstructionCollection();
            foreach (RReportColumn column in Report.Columns)
            {
                if (!column.Deleted)
                {
                    RColumnXamlBildingInstruction referenceTmp = new RColumnXamlBildingInstruction(column);
                    reference.Add(referenceTmp);
                }
            }
            return reference;
        }

		void columnReferencesCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_columnReferencesCollectionChanged=true;
		}
		
		#endregion
	
        #region Enums and Object
        #endregion

		public override System.Collections.ObjectModel.ReadOnlyCollection<QUARATOR.Reports.RAvailableExportFormats> AvailableExportFormats
		{
			get
			{
				// The list is always created empty, so table forms report no export formats.
				if (_availableExportFormats == null)
				{
					_availableExportFormats = new System.Collections.ObjectModel.ReadOnlyCollection<Reports.RAvailableExportFormats>(new List<QUARATOR.Reports.RAvailableExportFormats>());
				}
				return _availableExportFormats;
			}
		}

		#region Virt methods
		protected override void VirtLoad(IDataRecord row)
		{
			// The base load already reads the instructions. The flag is reset again here
			// unconditionally, including when the base failed to load the instructions, so a
			// freshly loaded form is not reported as changed.
			base.VirtLoad(row);
			_columnReferencesCollectionChanged = false;
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// The instruction XML and its saved state are updated before the base save writes the
			// form.
			Xml = InstructionCollection.GetXML();
			InstructionCollection.SetSaveProp();
			base.VirtSave(pConnection);
			// The commit and rollback handlers detach themselves; only a commit clears the change
			// flag.
			pConnection.OnCommit += new EventHandler(pConnection_OnCommit);
			pConnection.OnRollback += new EventHandler(pConnection_OnRollback);       
		}
		/// <summary>
		/// Откат транзакции
		/// </summary>
		void pConnection_OnRollback(object sender, EventArgs e)
		{
			(sender as IRSaveProvider).OnCommit -= new EventHandler(pConnection_OnCommit);
			(sender as IRSaveProvider).OnRollback -= new EventHandler(pConnection_OnRollback);
		}
		/// <summary>
		/// Подтверждение транзакции после сохранения сами объекты после eventa уже отпишут
		/// свои права по насыщению себя новой информацией и дифферинциала диффСериализацию
		/// </summary>
		void pConnection_OnCommit(object sender, EventArgs e)
		{
			(sender as IRSaveProvider).OnCommit -= new EventHandler(pConnection_OnCommit);
			(sender as IRSaveProvider).OnRollback -= new EventHandler(pConnection_OnRollback); 		

			_columnReferencesCollectionChanged = false;
			InstructionCollection.SetSaveProp();
		}


        internal override void LoadInstructionFromXML(string xml)
        {

			// When instructions are disabled, the collection is left as it is.
			if (!UsingInstruction)
			{
				return;
			}
			if (!string.IsNullOrWhiteSpace(xml))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					// Wrapping the text in a root element lets the stored XML be a fragment whose
					// collection node is a direct child.
					doc.LoadXml("<root/>");
					doc.DocumentElement.InnerXml = xml;
					
					// An existing collection is cleared in place; otherwise a plain new one is
					// created.
					if (_columnReferencesCollection != null)
					{
						_columnReferencesCollection.Clear();
					}
					else
					{
						_columnReferencesCollection = new RColumnXamlBildingInstructionCollection();
					}

					XmlNode node = doc.DocumentElement.SelectSingleNode("ArrayOfRXamlBildingInstructionOfRReportColumn");
					if (node == null)
					{
						 throw new Exception(String.Format("{0}{1} не найден узел {2}", doc.DocumentElement.InnerXml, Environment.NewLine, "ArrayOfRXamlBildingInstructionOfRReportColumn"));
					}
					foreach (XmlNode fieldReferenceNode in node.ChildNodes)
					{

						string colName = XMLHelper.GetValueSafety(fieldReferenceNode, "Name");
						// Instruction entries naming a column the report no longer has are
						// skipped.
						RReportColumn column = Report.Columns.FindByName(colName);
						if (column != null)
						{
							RColumnXamlBildingInstruction fieldReference = new RColumnXamlBildingInstruction(column);
							fieldReference.LoadFromXML(fieldReferenceNode);
							_columnReferencesCollection.Add(fieldReference);
						}
					}
				}
				catch (Exception ex)
				{
					REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка загрузки XML инструкции по построению ХАML", ex));
					// Any load failure is logged, and the instructions fall back to the defaults
					// built from the current columns.
					MadeNewInstruction();
				}
			}
			else
			{
				// Blank stored XML also yields the default instructions.
				MadeNewInstruction();
			}
		}

        public override string GetAutoXaml()
        {
            // Xml is refreshed from the current instructions before the form is handed to the
            // table builder, so that part of the form's combined text is updated as a side effect.
            Xml = InstructionCollection.GetXML();
            return XamlBuilder.CreateXamlTable(this);
        }
        #endregion

        public override bool NeedToSave
        {
            get
            {
                // The form is dirty when base state, the shared flag or the instruction collection
                // itself reports a change.
                return base.NeedToSave || InstructionCollection.Changed;
            }
        }

    }
}
