/*
 * Runs validation over a list of object references and reports progress to a WPF view. The
 * constructor records the references and their count. Validate wraps each reference in an
 * RValidateObject, saves one RValidateResult session header first, then validates the items in
 * order, passing each one the header's TestSessionID and TestID. Count, Current and
 * ValidatedObjectName raise change notifications on the application dispatcher, so they can be set
 * from a non-UI thread.
 */
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.TypeManager.Test
{
    public class RValidateObjectCollection : ObservableObject
    {
        #region Поля
        private int _count;
        private int _current;
        private string _validatedObjectName;
        private IScriptState _scriptState;
        private List<IBDObjectReference> _objects;
        #endregion

        #region Свойства
        public int Count
        {
            get { return _count; }
            private set
            {
                _count = value;
                // BeginInvoke queues the notification and returns at once. The view reads the
                // value when the queued call runs on the UI thread.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    RaisePropertyChanged(() => Count);
                }));
            }
        }

        public int Current
        {
            get { return _current; }
            private set
            {
                _current = value;
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    RaisePropertyChanged(() => Current);
                }));
            }
        }

        public string ValidatedObjectName
        {
            get { return _validatedObjectName; }
            private set
            {
                _validatedObjectName = value;
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    RaisePropertyChanged(() => ValidatedObjectName);
                }));
            }
        }

        public List<RValidateObject> ValidateList { get; set; }
        #endregion

        public RValidateObjectCollection(IScriptState ss, List<IBDObjectReference> objects)
        {
            ValidateList = new List<RValidateObject>();
            _objects = objects;
            Count = _objects.Count;
            _scriptState = ss;
        }

        public void Validate(IRSaveProvider provider)
        {
            // Items are appended, so calling Validate twice on one instance keeps the earlier
            // items in ValidateList and validates them again.
            foreach (var testedObject in _objects)
            {
                ValidateList.Add(new RValidateObject(testedObject));
            }

            // The header is saved before any item result, in its own transaction unless one is
            // already active.
            var validateResult = new RValidateResult(_scriptState);
            var inTransaction = provider.IsTransactionActive;
            if (!inTransaction)
            {
                provider.BeginTransaction(_scriptState);
            }
            try
            {
                validateResult.Save(provider);
            }
            catch
            {
                if (!inTransaction)
                {
                    provider.Rollback();
                }
                throw;
            }
            if (!inTransaction)
            {
                provider.Commit();
            }

            Current = 0;
            foreach (var testedObject in ValidateList)
            {
                // Current is incremented before each item, so it is 1-based: with three objects it
                // takes the values 1, 2 and 3.
                Current++;
                testedObject.ValidateObject(_scriptState, provider, validateResult.TestSessionID, validateResult.TestID);
                ValidatedObjectName = testedObject.ValidatedObjectName;
            }
        }
    }
}
