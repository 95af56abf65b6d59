/*
 * Acts as the top of a condition tree. It keeps only IfNodes, has empty condition text and ID -1,
 * and overrides counting, saving, validation, variable collection and XML handling so that they
 * work on IfNodes alone. Its ElseNodes property hides the inherited one and throws. Code that
 * holds the node as an RConditionNode still reaches the base collection, so callers that may hold
 * the root edit its IfNodes instead.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces.Core;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>Корневой узел необходим лишь для визуального отображения</summary>
    public class RRootNode : RConditionNode
    {
        private string _condition;

        public override string Condition
        {
            get
            {
                return string.Empty;
            }
        }

        public override string XMLCondition
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Hides rather than overrides the base property, so the throw happens only when it is
        /// reached through an RRootNode-typed reference.
        /// </summary>
        public RNodeCollection ElseNodes { get { throw new NotImplementedException("У RRootNode не должно  быть else ветки"); } }

        /// <summary>
        /// The minimum is the plain sum of the if children, since there is no else branch to
        /// compare with.
        /// </summary>
        public override int RealMinObjCount
        {
            get
            {
                int count = 0;
                foreach (RBaseConditionTreeNode child in base.IfNodes)
                {
                    count += minObject(child);
                }
                return count;
            }
        }

        public RRootNode(RConditionTree tree)
            : base(tree)
        {
            this.Name = "Корневой узел";
            this.ID = -1;
        }

        /// <summary>
        /// Saves only the children; base saving is skipped, so the root writes no record of its
        /// own.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            IfNodes.Save(pConnection);
        }
        /// <summary>
        /// The base list already includes the IfNodes errors under a prefixed path; each one is
        /// appended again here as it is, and an entry that is not RErrorData becomes null.
        /// </summary>
        public override List<RErrorData> GetErrorsAndWarnings()
        {
            var result = base.GetErrorsAndWarnings();
            foreach (var error in IfNodes.ErrorsAndWarnings)
            {
                result.Add(error as RErrorData);
            }
            
            return result;
        }

        /// <summary>
        /// Only the children are validated, not the root function.
        /// </summary>
        public override bool OldValidate()
        {
            return IfNodes.Validate();
        }

        /// <summary>
        /// Collects from every child, deleted ones included, and leaves out the root function.
        /// </summary>
        public override List<IVariableDescription> GetUsingVariables(QUARATOR.Business.TypeManager.LanguagesOfScript language)
        {
            List<IVariableDescription> retult = new List<IVariableDescription>();

            foreach (RBaseConditionTreeNode child in IfNodes)
            {
                GetVariables(language, child, retult);
            }

            return retult;
        }

        #region Экспорт/Импорт XML
        /// <summary>
        /// Добавляем узел в XML и заполняем его значимые характеристики из базы 
        /// </summary>
        /// <param name="parent">Дерево, куда добавлем значимые характеристики</param>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            // Written as a "RootNode" element that holds only the IfNodes collection.
            XmlDocument xmlDoc = parent.OwnerDocument;
            XmlElement xml_RootNode = xmlDoc.CreateElement("RootNode");

            parent.AppendChild(xml_RootNode);
            this.AppendToXMLVGKProperties(xml_RootNode, null, false);

            xml_RootNode.AppendCollection(() => IfNodes);
            return xml_RootNode;
        }
        /// <summary>
        /// Loads only IfNodes, replacing any existing collection.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode parent)
        {
            LoadPropertiesFromXml(parent, false);

            _ifNodes = new RNodeCollection(ParentTree, this, true);
            _ifNodes.IsLoaded = true;

            xmlLoadNodes(parent, "IfNodes", IfNodes);
        }
        #endregion Экспорт/Импорт XML


        public override string ToString()
        {
            return "RootNode";
        }
    }
}
