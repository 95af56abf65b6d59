/*
 * Runs free-form SQL typed into an editor window and shows the resulting rows. SqlEditorActivity
 * hands the text of SqlQuery, or an empty string, to SqlEditorModel. The OK command, also bound to
 * F9, runs the selection if there is one, otherwise the whole query. It records an audit entry,
 * replaces SqlCollection with a new collection for that statement and starts an asynchronous fill.
 * If the fill fails, the error is written to SqlError when the collection reports it is filled.
 * While a fill runs, OK is disabled and the interrupt command can stop it.
 */
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using System.Collections.Generic;
using QUARATOR.Controls.Xaml;
using QUARATOR.PresentationCore;
using QUARATOR.Stripe.Core;
using QUARATOR.Collection.Builder;
using static QUARATOR.Controls.Images;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.AvalonEdit;
using Description = QUARATOR.AvalonEdit.Description;
using QUARATOR.View.Core;
using System.Text;
using System.IO;
using System.Windows.Controls;
using System;

namespace QUARATOR.CoreActivities.SqlEditor
{
    public class SqlEditorActivity : RBasePhaseActivity
    {
        #region  создание окна

        public StringWrapper SqlQuery { get; set; }

        public SqlEditorActivity()
            : base((IScriptState)null)
        {
            RResourceDictionary.Init();
        }

        public SqlEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {
            RResourceDictionary.Init();
        }

        internal RTextEditor TextEditor;

        protected override IView OnGetView()
        {
            return new SqlEditorView();
        }

        /// <summary>
        /// A null SqlQuery and a null value inside it both give an empty editor.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            string text = string.Empty;
            if (SqlQuery!=null && SqlQuery.Value!=null)
            {
                text = SqlQuery.Value;
            }
            return new SqlEditorModel(this, text);
        }
        #endregion
    }

    public class SqlEditorModel : RBaseEditableViewModel
    {
        #region конструктор модели

        public SqlEditorModel(IActivity activity, string Text)
            : base(activity)
        {
            // Goes through the Query setter, so the initial text also raises a change
            // notification.
            this.Query = Text;
            Title = "Sql Editor";
        }
        #endregion

        #region методы описания полей

        string fieldsDescriptionFile = "FieldDescription.csv";
        Dictionary<string, Description.RCompletionData> fieldsDescription;

        /// <summary>
        /// Словарь, который содержит информацию о полях в таблицах
        /// </summary>
        public Dictionary<string, Description.RCompletionData> FieldsDescription
        {
            // Loaded on first read and cached, even when the file was missing and the dictionary
            // is empty, so a file added later is not picked up.
            get
            {
                if (fieldsDescription == null)
                {
                    fieldsDescription = FillComment();
                }
                return fieldsDescription;
            }
            
        }


        /// <summary>
        /// зполняет информацию о полях в таблицах
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, Description.RCompletionData> FillComment()
        {
            // The file is looked up in the current working directory and read with code page 1251.
            // Each line is split on ';' and needs at least four fields. Field 0 is the key, and
            // fields 1, 0 and 3 go to RCompletionData; for example, "ID;Code;x;Row key" adds the
            // key "ID". Lines with fewer fields are ignored, and the first line for a repeated key
            // wins.
            Dictionary<string, Description.RCompletionData> fieldsDict = new Dictionary<string, Description.RCompletionData>();
            if (System.IO.File.Exists(System.IO.Directory.GetCurrentDirectory() + "/" + fieldsDescriptionFile))
            {
                string[] allDescription = System.IO.File.ReadAllLines(System.IO.Directory.GetCurrentDirectory() + "/" + fieldsDescriptionFile, Encoding.GetEncoding(Encoding.GetEncoding(1251).CodePage));
                foreach (string s in allDescription)
                {
                    string[] arrFields = s.Split(';');
                    if (arrFields.Length > 3)
                    {
                        if (!fieldsDict.ContainsKey(arrFields[0])) 
                        {
                            fieldsDict.Add(arrFields[0], new Description.RCompletionData(arrFields[1], arrFields[0], arrFields[3]));
                        }
                    }
                }
            }

            return fieldsDict; 
        }

        private string selectedText;

        /// <summary>
        /// When non-empty, OnOkCommand runs this text instead of the whole Query.
        /// </summary>
        public string SelectedText
        {
            get { return selectedText; }
            set { selectedText = value; }
        }

        #endregion

        #region вывод информации об ошибке
        string sqlError;
        public string SqlError
        {
            get
            {
                return sqlError;
            }

            set
            {
                sqlError = value;
                this.RaisePropertyChanged(() => SqlError);
            }
        }
        #endregion

        #region свойство Query
        string query;
        public string Query
        {
            get { return query; }
            set
            {
                query = value;
                this.RaisePropertyChanged(() => Query);
            }
        }
        #endregion

        #region SqlQuery

        CYDALIXCollection sqlCollection;
        public CYDALIXCollection SqlCollection
        {
            get { 
                return sqlCollection; }
            // The CollectionFilled handler moves from the old collection to the new one, so a
            // stopped or replaced fill can no longer change SqlError. A non-null value also gets a
            // new view for the grid. Setting null leaves the previous CollectionView in place.
            set { 

                if (sqlCollection != null)
                {
                    sqlCollection.CollectionFilled -= sqlCollection_CollectionFilled;
                }

                sqlCollection = value;
                this.RaisePropertyChanged(() => SqlCollection);

                if (sqlCollection != null)
                {
                    sqlCollection.CollectionFilled += sqlCollection_CollectionFilled;
                    CollectionView = new RListCollectionView(sqlCollection);
                }
            }
        }

        /// <summary>
        /// The audit entry with the statement text is written before the collection is created, so
        /// it is recorded even if the statement later fails. An empty statement only clears the
        /// collection.
        /// </summary>
        private void SetSqlCollectionQuery(string query)
        {
            if (!string.IsNullOrEmpty(query))
            {
                CydaLixQueryExpression qe = new CydaLixQueryExpression(query);
                QUARATOR.TypeManager.Common.RAuditManager auditManager = new TypeManager.Common.RAuditManager();
                auditManager.SetAuditComment("Запуск произвольного SQL-выражения");
                auditManager.ExpressionText = query;
                
                auditManager.AuditWithoutObjects((this.Activity as RBasePhaseActivity).ScriptState);
                this.SqlCollection = new CYDALIXCollection(qe);
            }
            else
            {
                this.SqlCollection = null;
            }
            
        }

        /// <summary>
        /// Runs when a fill finishes. Only the Error state writes a message, and OnOkCommand
        /// cleared SqlError before the fill began.
        /// </summary>
        void sqlCollection_CollectionFilled(object sender, System.EventArgs e)
        {
            if (SqlCollection.State == RAsyncCollectionState.Error)
            {
                this.SqlError = SqlCollection.FillException.Message;
            }
        }

        RListCollectionView collectionView;

        public RListCollectionView CollectionView
        {
            get { return collectionView; }
            set
            {
                collectionView = value;
                this.RaisePropertyChanged(() => CollectionView);
            }
        }


        #endregion

        #region InterputCommand
        ICommand interputCommand;

        /// <summary>
        /// Команда "Интерпретировать".
        /// </summary>
        public ICommand InterputCommand
        {
            get
            {
                if (interputCommand == null)
                    interputCommand = new RDelegateCommand(Interput, CanInterput);
                return interputCommand;
            }
        }

        /// <summary>
        /// True only while a fill is running, which is exactly when OnCanOkCommand is false, so at
        /// most one of the two commands is enabled.
        /// </summary>
        bool CanInterput()
        {
            if (SqlCollection != null && SqlCollection.State == RAsyncCollectionState.Filling)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stops the running fill and drops the collection, which also detaches its
        /// CollectionFilled handler.
        /// </summary>
        void Interput()
        {
            SqlCollection.Stop();
            SqlCollection = null;
        }

        #endregion

        #region частные методы

        /// <summary>
        /// Blocks a new run during a fill and when Query is empty. SelectedText is used only when
        /// non-empty, so OnOkCommand always gets a non-empty statement and SqlCollection is set
        /// before AsyncFill.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            if (SqlCollection != null && SqlCollection.State == RAsyncCollectionState.Filling)
            {
                return false;
            }

            if (String.IsNullOrEmpty(this.Query))
            {
                return false;
            }

            return true;
         }

        protected override void OnOkCommand()
        {
            if (string.IsNullOrEmpty(SelectedText))
            {
                this.SetSqlCollectionQuery(Query);
            }
            else
            {
                this.SetSqlCollectionQuery(SelectedText);
            }
            this.SqlError = string.Empty;
            SqlCollection.AsyncFill();
        }

        #endregion

        /// <summary>
        /// F9 runs the same OkCommand as the OK button, and the base bindings are added after it.
        /// </summary>
        protected override void OnGetInputCommands(List<KeyBinding> inputCommands)
        {
            inputCommands.Add(new KeyBinding(this.OkCommand, Key.F9, ModifierKeys.None));
            base.OnGetInputCommands(inputCommands);
        }

    }
}
