using System;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using System.Xml;
using System.Text.RegularExpressions;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{
    public class RTypicalPhaseInOperationWithChaildObject : RTypicalPhaseInOperation 
    {
        public object ChildObjectIdent
        {
            get
            {
                if (ChildObject != null)
                {
                    if (ChildObject.TypeID == 616L)
                        return (ChildObject as Report.IReport).ShortName;
                    else
                        return ChildObject.ID;
                }
                else
                {
                    var regex = new Regex("@(.*?)" + '\u0018');
                    var match = regex.Match(this.StrExecutionPhaseParameters);
                    if (match.Success)
                        return match.Groups[1].Value.Trim(new char[] { '\'', '\"' });
                    else
                        return null;
                }
            }
        }

        private IObject _childObject;
        public IObject ChildObject
        {
            get
            {
                return _childObject;
            }
            set
            {
                // Unhooking the old child stops a replaced object from still rewriting this
                // phase's parameters.
                if (_childObject != null)
                {
                    _childObject.PropertyChanged -= _childObject_PropertyChanged;
                }
                _childObject = value;
                if (_childObject != null)
                {
                    _childObject.PropertyChanged += _childObject_PropertyChanged;
                }
                NotifyPropertyChanged(() => ChildObject);
            }
        }


        void _childObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ChildObject == null) return;

            // Only phase 145 reacts, and only to ID changes.
            if (this.TypicalPhaseID == 145L && e.PropertyName == "ID")
            {
                Regex regex = new Regex("@(.*?)" + '\u0018');
                Match match = regex.Match(this.StrExecutionPhaseParameters);
                // The string is rewritten only when it already holds a segment.
                if (match.Success)
                {
                    SetChaildIdent(ChildObject.ID);
                }
            }
        }

        internal void SetChaildIdent(object ident)
        {
            Regex regex = new Regex("@(.*?)" + '\u0018');
            this.StrExecutionPhaseParameters = regex.Replace(this.StrExecutionPhaseParameters, "@" + ident + '\u0018');
        }

        public RTypicalPhaseInOperationWithChaildObject(RTypicalOperation typicalOperation, bool editMode)
            : base(typicalOperation, editMode)
        {

        }

        public RTypicalPhaseInOperationWithChaildObject(RTypicalOperation typicalOperation, XmlNode node, bool isNew)
            : base(typicalOperation, node, isNew)
        {
        }

        public override bool NeedToSave
        {
            get
            {
                var need = base.NeedToSave;
                // The phase counts as unsaved if either it or its attached child is.
                if (!need)
                {
                    if (this._childObject != null)
                    {
                        need = this._childObject.NeedToSave;
                    }
                }
                return need;
            }
        }


        protected override void VirtSave(IRSaveProvider provider)
        {
            // The child is saved ahead of the phase's own data; without a child only the base save
            // runs.
            if (this._childObject != null)
            {
                this._childObject.Save(provider);
            }
            base.VirtSave(provider);
        }
    }
}
