/*
 * Declares lookup of an object's attribute values, by attribute name, attribute object, system
 * name or a path of names. Each TryGetValue overload returns a bool and hands the value back
 * through an out parameter. The indexers and GetAttributeValueByPath return the value directly,
 * and what they do on a missing key is left to the implementer.
 */
using System.Collections.Generic;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core.AdditionalInfo.Exceptions;
using QUARATOR.Business.ExternalSystem.FinancialMonitoring;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Parameters.Core;
using QUARATOR.Business.CardProcessing.PersonalizationCenter;
using QUARATOR.Parameters;
using QUARATOR.Parameters.Core.XmlSerializable;
using QUARATOR.Business.Core.AdditionalInfo.Internal.Attributes.Validation;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.AdditionalInfo.Internal;
using QUARATOR.Business.Core.AdditionalInfo.Description;
namespace QUARATOR.Business.Core.AdditionalInfo
{
    public interface IDynamicTypeDescriptor
    {
        bool HasAttributeValues { get; }

        ICollection<IAttributeValue> AttributeValues { get; }

        ICollection<INamedValue> Values { get; }

        IAttributeValue this[string attributeName] { get; }

        IAttributeValue this[IAttribute attribute] { get; }

        /// <summary>
        /// Returns a list rather than a single value, so one attribute can map to several values
        /// here.
        /// </summary>
        IList<IAttributeValue> FindValuesByAttribute(IAttribute attr, bool ifLoaded);

        IAttributeValue this[AttributeSystemName systemName] { get; }

        bool TryGetValue(AttributeSystemName systemName, out IAttributeValue value);

        bool TryGetValue(string attributeName, out IAttributeValue value);

        bool TryGetValue(IAttribute attribute, out IAttributeValue value);

        /// <summary>
        /// Takes the names as an array with one entry per step of the path, the same shape that
        /// GetAttributeValueByPath(string[]) takes.
        /// </summary>
        bool TryGetValue(string[] attributesNamePath, out IAttributeValue value);

        bool TryGetValueIfLoaded(IAttribute attribute, out IAttributeValue value);

        IAttributeValue GetAttributeValueByPath(string[] paths);

        /// <summary>
        /// Takes the whole path as one string that is split on the given separator; the overload
        /// without a separator leaves the split character to the implementer.
        /// </summary>
        IAttributeValue GetAttributeValueByPath(string path, char separator);

        IAttributeValue GetAttributeValueByPath(string path);
    }
}
