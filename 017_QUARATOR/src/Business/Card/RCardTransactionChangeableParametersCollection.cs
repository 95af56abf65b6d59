/*
 * Supplies the card transaction attributes that may be edited, and a collection that accepts only
 * those attributes as RCardTransactionChangeableParameter items. The allowed names are read from
 * the database into a static list shared by every instance. Add checks each incoming attribute
 * against that list, so a caller can pass in all attributes of a type and keep only the allowed
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using System.Data;
using System.Reflection;
using QUARATOR.TypeManager;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Card.Service;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Класс - коллекция изменяемых параметров карточной транзакции
  /// </summary>
  public class RCardTransactionChangeableParametersCollection : RBaseObjectCollection<RCardTransactionChangeableParameter>
  {
    private static List<string> _changeableCardTransactionAttrsNames = null;
    /// <summary>
    /// Fills the static list on first access and returns the same list on later calls, even when it
    /// was filled from the fallback names below.
    /// </summary>
    public List<string> ChangeableCardTransactionAttrsNames
    {
      get
      {
        if (_changeableCardTransactionAttrsNames == null)
        {
          _changeableCardTransactionAttrsNames = new List<string>();
          // Any exception from getting the provider or reading rows is swallowed and keeps the
          // names added before the failure; the fallback below is used only when no name was read
          // at all.
          try
          {
            using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
            {
              string name = null;
              RBaseCommand cmd = null;
              // Each row's TEXT column becomes one allowed name, which Add later compares with
              // attr.Name using an exact, case-sensitive string match.
              string commandText = "SELECT TEXT FROM TABLE(TREE.GETFULLLIST(TREE.GETCTIDBYSYSTEMNAME('PostRejectCorrectionFields')))";
              cmd = new RBaseCommand(commandText);
              using (IDataReader reader = prov.ExecuteReader(cmd.SQL, cmd.Parameters))
              {
                while (reader.Read())
                {
                  name = Convert.ToString(reader["TEXT"]);
                  _changeableCardTransactionAttrsNames.Add(name);
                }
              }
            }
          }
          catch (Exception)
          {
          }
          // With no rows from the database, whether from an empty result or a failure before the
          // first row, this fixed set of names is used instead.
          if (_changeableCardTransactionAttrsNames.Count == 0)
          {
            _changeableCardTransactionAttrsNames.Add("S01MTID");
            _changeableCardTransactionAttrsNames.Add("S01P002");
            _changeableCardTransactionAttrsNames.Add("S01P038");
            _changeableCardTransactionAttrsNames.Add("S01P012");
            _changeableCardTransactionAttrsNames.Add("S01P013");
            _changeableCardTransactionAttrsNames.Add("S01P014");
            _changeableCardTransactionAttrsNames.Add("S01P041");
            _changeableCardTransactionAttrsNames.Add("S01P042");
            _changeableCardTransactionAttrsNames.Add("S01P043");
            _changeableCardTransactionAttrsNames.Add("S01P003");
            _changeableCardTransactionAttrsNames.Add("S01P024");
            _changeableCardTransactionAttrsNames.Add("S01P026");
            _changeableCardTransactionAttrsNames.Add("S01P022");
            _changeableCardTransactionAttrsNames.Add("S01P032");
            _changeableCardTransactionAttrsNames.Add("S01IIDC");
            _changeableCardTransactionAttrsNames.Add("S01P004");
            _changeableCardTransactionAttrsNames.Add("S01P049");
            _changeableCardTransactionAttrsNames.Add("S01P005");
            _changeableCardTransactionAttrsNames.Add("S01P050");
            _changeableCardTransactionAttrsNames.Add("S01P031");
            _changeableCardTransactionAttrsNames.Add("S01P037");
            _changeableCardTransactionAttrsNames.Add("S01P040");
            _changeableCardTransactionAttrsNames.Add("S01P063");
            _changeableCardTransactionAttrsNames.Add("S01P123");
            _changeableCardTransactionAttrsNames.Add("S01INFO");
            _changeableCardTransactionAttrsNames.Add("S01SH06");
            _changeableCardTransactionAttrsNames.Add("S01TRNT");
          }
        }
        return _changeableCardTransactionAttrsNames;
      }
    }

    private static ICollection<PropertyInfo> _saveableCardTransactionProperties = null;
    private ICollection<PropertyInfo> SaveableCardTransactionProperties
    {
      get
      {
        return _saveableCardTransactionProperties;
      }
    }

    #region Public Methods
    /// <summary>
    /// Метод - добавление атрибута в коллекцию параметров
    /// </summary>
    /// <param name="attr">Атрибут для добавления в коллекцию</param>
    public void Add(IAttribute attr, String displayName)
    {
      // An attribute whose name is not in the list is skipped without notice, so the collection
      // can end up smaller than its input, or empty; HasPossibleValues is taken from the
      // attribute.
      if (ChangeableCardTransactionAttrsNames.Contains(Convert.ToString(attr.Name)))
      {
        // The parameter shows displayName when given; otherwise it falls back to attr.Name.
        RCardTransactionChangeableParameter par = new RCardTransactionChangeableParameter(
          attr, displayName, attr.HasPossibleValues);
        base.Add(par);
      }
    }
    #endregion Public Methods
  }
}
