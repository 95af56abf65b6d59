/*
 * Describes one token of a parameter attribute. It exposes the parameter attribute it belongs to
 * and, as strings, a compare condition, the token text and an SQL expression, and it raises
 * property change notifications.
 */
namespace QUARATOR.Core.Metadata {
    using QUARATOR.Data;
    using System.Security;
    using System.Security.Principal;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Windows;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankCustomer;
    using QUARATOR.Business.UserObject;
    using QUARATOR.Business.BankAccount;
    using QUARATOR.Business.BankSecurity;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.TypeManager.Report;
    using QUARATOR.Business.Core;

    public interface IParameterAttributeToken: INotifyPropertyChanged {
        /// <summary>
        /// Together with IParameterAttribute.Tokens, this gives a link in both directions, so code
        /// can move from a parameter attribute to its tokens and from a token back to its parameter
        /// attribute.
        /// </summary>
        IParameterAttribute ParameterAttribute{get;}
        string CompareCondition { get;}
        string Token { get;}
        string SQLExpression { get;}
    }
}
