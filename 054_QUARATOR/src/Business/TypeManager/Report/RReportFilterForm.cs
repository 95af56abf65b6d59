/*
 * Filter-window form of a report whose layout comes from an instruction collection built over the
 * report's parameters. The collection is created lazily and kept in step with the report's
 * parameter list through CollectionChanged events. It is serialized into the Xml part of the form
 * on save and rebuilt from that XML on load. Saving hooks commit and rollback on the save
 * provider, and only a commit clears the change flag and marks the instructions as saved.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Windows;
using System.Windows.Controls;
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
    /// <summary>
    /// Класс описывает формы окна фильтров отчета
    /// </summary>
    public class RReportFilterForm : RReportXamlForm
	{
		/// <summary>
		/// Backing store for InstructionCollection; it is null until first read, load or
		/// replacement.
		/// </summary>
		protected RParameterXamlBildingInstructionCollection _instructionCollection;

        #region Свойсвтва
		/// <summary>
		/// Инструкция по построению формы отчета
		/// </summary>
		public RParameterXamlBildingInstructionCollection InstructionCollection
		{
			get
			{
				// First access builds the default instructions from the report parameters and
				// subscribes to their changes. After that, any add or remove raises the shared
				// change flag used by NeedToSave.
				if (_instructionCollection == null)
				{
					_instructionCollection = GetDefaultInstruction();
					_instructionCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(columnReferencesCollection_CollectionChanged);
				}
				return _instructionCollection;
			}
		}
		#endregion

		/// <summary>
		/// Overridden by RReportFormForm, which passes false instead of true for the same parameter
		/// set.
		/// </summary>
		protected virtual RParameterXamlBildingInstructionCollection GetDefaultInstruction()
		{
			
			return new RParameterXamlBildingInstructionCollection(Report.Parameters, true);
		}


        #region Конструкторы
        public RReportFilterForm(CydaLixReport report)
            : base(report)
        {
            // Sets the form kind and usage. The parameter subscription below is made only when a
            // report is supplied, so a form created without one does not track parameter changes.
            IsXamlFilter = true;
            Using = FormUsing.Filter;
            if (report != null)
            {
                report.Parameters.CollectionChanged += Parameters_CollectionChanged;
            }
        }
        #endregion

        void columnReferencesCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_columnReferencesCollectionChanged = true;
		}

        void Parameters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each new parameter gets a fresh instruction; each removed one is looked up by name
            // and dropped if present. Going through InstructionCollection means a first change can
            // trigger creation of the default set.
            if (e.NewItems != null)
            {
                foreach (IReportParameter columnn in e.NewItems)
                {
                    RXamlBildingInstruction<IReportParameter> instruction = new RParameterXamlBildingInstruction(columnn);
                    InstructionCollection.Add(instruction);
                }

            }
            if (e.OldItems != null)
            {
                foreach (RReportParameter columnn in e.OldItems)
                {
                   RXamlBildingInstruction<IReportParameter> instruction= InstructionCollection.Find(columnn.Name);
                   if (instruction != null)
                   {
                       InstructionCollection.Remove(instruction);
                   }
                }
            }
        }
        /// <summary>
        /// Builds XAML from the instructions and then reformats it. A formatting error is shown to
        /// the user, but the result is still returned.
        /// </summary>
        public override string GetAutoXaml()
        {
            string error;
            StringBuilder sb = new StringBuilder();
			InstructionCollection.GetXaml(sb);
            string result = XMLHelper.FormatXml(sb.ToString(),out error);
            if (!string.IsNullOrEmpty(error))
            {
                REnvironment.Current.ShowMessage(error, "Ошибка автогенерации XAML", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Error);

            }
            return result;
        }
		protected override void VirtLoad(IRSaveProvider pConnection)
        {
            base.VirtLoad(pConnection);
			// After loading, the instructions are replaced with a fresh default set built from the
			// report parameters.
			_instructionCollection = GetDefaultInstruction();
        }
		internal override void LoadInstructionFromXML(string xml)
		{

			// When instructions are disabled the stored XML is ignored. A blank string also leaves
			// the current instructions untouched.
			if (!UsingInstruction)
			{
				return;
			}
			if (!string.IsNullOrWhiteSpace(xml))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					// Wrapping the text in a root element lets the stored text be a fragment; the
					// expected collection node is then looked up as a direct child.
					doc.LoadXml("<root/>");
					doc.DocumentElement.InnerXml = xml;

					// Existing instructions are cleared before reading, so a failure later in
					// parsing leaves a partly filled or empty set. Errors are logged, not
					// rethrown.
					if (_instructionCollection != null)
					{
						_instructionCollection.Clear();
					}
					else
					{
						_instructionCollection = new RParameterXamlBildingInstructionCollection();
					}

					XmlNode node = doc.DocumentElement.SelectSingleNode("RParameterXamlBildingInstructionCollection");
					if (node == null)
					{
						throw new Exception(String.Format("{0}{1} не найден узел {2}", doc.DocumentElement.InnerXml, Environment.NewLine, "ArrayOfRXamlBildingInstructionOfRReportColumn"));
					}
					foreach (XmlNode fieldReferenceNode in node.ChildNodes)
					{

						string colName = XMLHelper.GetValueSafety(fieldReferenceNode, "Name");
						// Entries whose name matches no report parameter are skipped.
						RReportParameter column = Report.Parameters.FindByName(colName); ;
						if (column != null)
						{
							RParameterXamlBildingInstruction fieldReference = new RParameterXamlBildingInstruction(column);
							fieldReference.LoadFromXML(fieldReferenceNode);
							_instructionCollection.Add(fieldReference);
						}
					}
				}
				catch (Exception ex)
				{
					REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка загрузки XML инструкции по построению ХАML", ex));
				}
			}

		}
        

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// The instruction XML is written into the form before the base save so that it is
			// persisted with it.
			Xml = InstructionCollection.GetXML();
			InstructionCollection.SetSaveProp();
			base.VirtSave(pConnection);
			// Handlers are attached on each save, and both are removed on either outcome. The new
			// EventHandler instances used for removal compare equal to the attached ones because
			// delegate equality compares target and method.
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

			// Only a committed save clears the change flag.
			_columnReferencesCollectionChanged = false;
			InstructionCollection.SetSaveProp();
		}

        public override bool NeedToSave
        {
            get
            {
                // The form is also dirty when the instruction collection reports its own changes,
                // even if no base property changed.
                return base.NeedToSave || InstructionCollection.Changed;
            }
        }
	}
}
