/*
 * Supplies the structured-attribute object behind RFMRequest, which adds save-time checks on the
 * requested kinds of information. Also supplies the service adapter used by
 * RFMRequest.GetClientId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using QUARATOR.Business.BankTopology.Filters;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Document
{
    #region Класс RFMStructObject

    /// <summary>
    ///     Класс с атрибутами для RFMRequest
    /// </summary>
    public class RFMStructObject : RStructureBaseObject
    {
        /// <summary>
        ///     Конструктор класса
        /// </summary>
        public RFMStructObject(long typeID, ObjectUsingMode usingMode) : base(typeID, usingMode)
        {
        }

        /// <summary>
        ///     Виртуальный метод валидации документа
        /// </summary>
        /// <returns></returns>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection erros = base.VirtValidateBeforeSaving(provider);

            // The object serializes itself and reloads the inner XML as a document, so the XPath
            // below runs against its current values from the document root.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(AppendToXML(null).InnerXml);
            List<string> typeParamsList = RObject.GetParamValuesXML(doc, "RequestInfo/TypeInfoList/TypeInfo");

            // An empty list adds an error. The duplicate check below still runs, but with no
            // entries it finds nothing, so only this one error is produced.
            if (typeParamsList.Count == 0)
                erros.Add(new RGeneralException("TEXT", "Отсутствует запрашиваемая информация"));

            HashSet<string> typeParamsSet = new HashSet<string>(typeParamsList);

            // Duplicates shrink the set: values a, b, a give a set of 2 against a list of 3, which
            // reports an error. Values are compared as exact strings.
            if (typeParamsSet.Count != typeParamsList.Count)
                erros.Add(new RGeneralException("TEXT", "Зарегистрированы одинаковые виды информации"));

            return erros;
        }
    }

    #endregion


    /// <summary>
    ///     Получение ID клиента
    /// </summary>
    [RServiceNameAttribute("RFM.GetClientId", AutoAddErrorParam = false)]
    internal class GetClientIPAdapter : RExecServiceAdapter
    {
        /// <summary>
        ///     Конструктор
        /// </summary>
        public GetClientIPAdapter(decimal pjpid)
        {
            // The value is sent as the PJPID parameter, and Result receives the service's return
            // value.
            this.jpid = pjpid;
        }

        /// <summary>
        ///     Результат
        /// </summary>
        [RServicePropertyAttribute(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public decimal Result
        {
            get;
            set;
        }

        /// <summary>
        ///     Номер системный
        /// </summary>
        [RServicePropertyAttribute("PJPID")]
        public decimal jpid
        {
            get;
            set;
        }
    }

}
