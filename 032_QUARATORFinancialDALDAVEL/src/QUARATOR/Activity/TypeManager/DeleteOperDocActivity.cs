/*
 * An activity collects the primary object IDs of the operation documents in its script state and
 * hands them to DeleteOperDocModel. The model's constructor does the whole job: it lists the
 * documents' names in a confirmation box, deletes each document in its own transaction once
 * confirmed, and then terminates the activity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.TypeManager
{
    public class DeleteOperDocActivity : RBasePhaseActivity
    {
        List<decimal> _selection = new List<decimal>();
        public DeleteOperDocActivity(IScriptState ScriptState) : base(ScriptState)
        {
        }


        public List<decimal> Selection
        {
            get { return _selection; }
        }
        protected override IViewModel OnGetViewModel()
        {
            // Each document must be an IDraftOperationDocument or the cast throws; IDs are
            // appended to the same list each time this runs.
            foreach( IOperationDocument _doc in this.ScriptState.OperationDocuments)
            {
                _selection.Add(((IDraftOperationDocument)_doc).PrimaryObjectID);
            }
            return new DeleteOperDocModel(this, _selection);
        }
    }
    public class DeleteOperDocModel : RBaseViewModel
    {
        public DeleteOperDocModel(IActivity Activity, List<decimal> Selection)
            : base(Activity)
        {
            // An empty selection returns before any prompt, so Terminate is not reached.
            if (Selection.Count == 0)
                return;
            StringBuilder sb = new StringBuilder(100);
            int i = 0;
            foreach (decimal o in Selection)
            {
                sb.AppendLine(string.Format("\"{0}\"",CutOperDoctList.GetName(o)));
                // i is counted after each name is appended, so at most 31 names are listed,
                // followed by "...."; the message still reports the full count.
                if (++i > 30)
                {
                    sb.AppendLine("....");
                    break;
                }
            }
            if (System.Windows.MessageBox.Show(string.Format("Удалить Операционные документы  {0}шт. {1}{2}"
                , Selection.Count
                , Environment.NewLine, sb), "Внимание!",
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Error) == System.Windows.MessageBoxResult.Yes)
            {
                using (IRSaveProvider _saver = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    foreach (decimal _objID in Selection)
                    {
                        RTypicalOperationDocument _OpDoc = new RTypicalOperationDocument();
                        _OpDoc.ID = _objID;
                        // Each ID gets its own transaction: a failed delete is rolled back and
                        // reported with its ID, and the loop goes on with the next one.
                        _saver.BeginTransaction(((Activity as RBasePhaseActivity).ScriptState));
                        try
                        {
                            _OpDoc.Delete(_saver);
                            _saver.Commit();
                        }
                        catch (Exception ez)
                        {
                            _saver.Rollback();
                            REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления операционного документа ID=" + _objID, ez));
                        }
                    }
                }
            }
            Activity.Terminate();

        }
    }
}
