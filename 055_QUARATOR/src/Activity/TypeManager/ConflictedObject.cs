/*
 * Wraps a CutObject so it can be listed in the conflict dialogs. ID and Name read from and write
 * straight to the wrapped object and raise change notifications. Two description texts are fixed
 * at construction and cannot be changed afterwards.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.Report;


namespace QUARATOR.Activity.TypeManager
{
    public class ConflictedObject : RBaseObjectDataErrorInfo
    {
        private CutObject _cutOperation;

        /// <summary>
        /// Every access goes through the CutObject passed to the constructor, so that argument must
        /// not be null.
        /// </summary>
        public decimal ID
        {
            get { return _cutOperation.ID; }
            set 
            {
                _cutOperation.ID = value;
                NotifyPropertyChanged("ID");
            }
        }

        public string Name
        {
            get { return _cutOperation.Name; }
            set 
            {
                _cutOperation.Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public CutObject Object
        {
            get
            {
                return _cutOperation;
            }
        }

        private string decription;

        public string Decription
        {
            get { return decription; }
        }

        private string actionDecription;

        public string ActionDecription
        {
            get { return actionDecription; }
        }

        /// <summary>
        /// Stores the CutObject itself rather than copying its ID and Name.
        /// </summary>
        public ConflictedObject(CutObject cutOperation, string decription, string actionDiscription)
		{
            _cutOperation = cutOperation;
            this.decription = decription;
            this.actionDecription = actionDiscription;
		}
    }
}
