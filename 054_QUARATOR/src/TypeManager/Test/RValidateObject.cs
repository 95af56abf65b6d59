/*
 * Validates one business object and stores the outcome as a test result. The object is either set
 * directly or created lazily through the business object factory from a stored ID and TypeID
 * reference. Creation and validation problems go into a lazily created error collection.
 * ValidateObject runs the object's own Validate, turns the collected errors and warnings into text
 * on an RObjectTestResultBase and saves it through the provider. It opens a transaction only when
 * none is active.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.TestRunner;

namespace QUARATOR.TypeManager.Test
{
    public class RValidateObject : RBaseObject
    {
        #region Поля
        private IValidateableObject _testedObject;
        private readonly IBDObjectReference _testedObjectReference;
        private IErrorCollection _errorCollection;
        private string _validatedObjectName;
        #endregion

        #region Свойства

        public IValidateableObject TestedObject
        {
            get {
                // Creation is attempted only when no object is held and a reference exists. After
                // a failed creation the field stays null, so each later read retries the factory
                // and adds one more error.
                if (_testedObject == null && _testedObjectReference != null)
                {
                    try
                    {
                        _testedObject = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(
                            _testedObjectReference.ID,
                            _testedObjectReference.TypeID);
                    }
                    catch (Exception ex)
                    {
                        ErrorCollection.Add(new Exception(string.Format("Oшибка создания объекта ID={0} TypeID={1}", _testedObjectReference.ID,
                        _testedObjectReference.TypeID), ex));
                    }
                }
                return _testedObject;
            }
            set { _testedObject = value; }
        }

        public bool HasError
        {
            // Warnings alone do not count here: only the entries returned by
            // GetOnlyErrorsCollection decide.
            get { return ErrorCollection.GetOnlyErrorsCollection.Count != 0; }
        }

        public bool HasWarning
        {
            get { 
                foreach (IError err in ErrorCollection)
			    {
			        if (err.IsWarning) return true;
			    }
                return false;
            }
        }

        public IErrorCollection ErrorCollection
        {
            get {
                if (_errorCollection == null)
                {
                    _errorCollection = new RErrorCollection();
                }
                return _errorCollection;
            }
        }

        public string ValidatedObjectName { get { return _validatedObjectName; } }
        #endregion

        public RValidateObject(IBDObjectReference testedObjectReference)
        {
            _testedObjectReference = testedObjectReference;
        }

        public RValidateObject()
        { }

        public void ValidateObject(IScriptState scriptState, IRSaveProvider provider, long testSessionId, decimal testId)
        {
            if (TestedObject != null)
            {
                try
                {
                    var name = TestedObject as IName;
                    if (name != null)
                    {
                        _validatedObjectName = name.Name;
                    }
                    else
                    {
                        _validatedObjectName = "Empty";
                    }

                    // The collection returned by Validate replaces the current one, so any entries
                    // collected earlier are dropped.
                    _errorCollection = TestedObject.Validate(provider);
                }
                catch (Exception ex)
                {
                    // Validate may have thrown before the assignment above, so the collection can
                    // still be null at this point.
                    if (_errorCollection == null)
                    {
                        _errorCollection = new RErrorCollection();
                    }
                    _errorCollection.Add(ex);
                }
            }

            var result = new RObjectTestResultBase(testId, testSessionId);
            // Each entry's text is followed by a newline. With two errors A and B, Error becomes
            // A, newline, B, newline, because appending to a null string yields just the appended
            // text.
            foreach (var error in ErrorCollection)
            {
                if (error.IsError)
                    result.Error += error.Text + System.Environment.NewLine;
                if (error.IsWarning)
                    result.Warning += error.Text + System.Environment.NewLine;
            }

            // This stays null when no object was available, because the name is set only inside
            // the first branch.
            result.Name = _validatedObjectName;
            var testedObjectRef = TestedObject as IObjectReference;
            if (testedObjectRef != null)
            {
                result.TestedObjectId = ((IBDObjectReference)testedObjectRef).ID;
                result.TestedObjectType = ((IBDObjectReference)testedObjectRef).TypeID;
            }

            // The transaction is begun, rolled back and committed here only if this method opened
            // it. A caller's active transaction is left for the caller to finish, and any save
            // failure is rethrown.
            var inTransaction = provider.IsTransactionActive;
            if (!inTransaction)
            {
                provider.BeginTransaction(scriptState);
            }
            try
            {
                result.Save(provider);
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
        }
    }
}
