using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.AccessRestriction
{
  internal class ExternalSystemRegistrationAttributePropertyModifier : ROldStyleDopInfoRestrictionAttributePropertyModifier
  {
    internal ExternalSystemRegistrationAttributePropertyModifier(IAttribute attribute)
      : base(attribute)
    {
    }

    /// <summary>
    /// Возвращает список значения атрибута для последующей проверки.
    /// </summary>
    /// <param name="obj">Объект uibo для которого необходимо проверка атрибута(атрибутов) от которых зависит доменная действие контрола.</param>
    /// <param name="context">Тип контекста.</param>
    /// <param name="contextValue">Значения атрибутов объекта для которых необходимо выполнения.</param>
    /// <returns>Список значений для проверки.</returns>
    protected override IList<long> GetValues(IObjectReference obj, object context, IAttributeValue contextValue)
    {
      var values = base.GetValues(obj, context, contextValue);

      // Every registration row for the object, matched by type and id, adds one value; the
      // attribute is shown if any of them is marked visible.
      var sql = "SELECT I07SYSC FROM I07 WHERE I07MBST=:nMBST AND I07MBID=:nMBID";
      var cmd = new RBaseCommand(sql);
      cmd.Parameters.Add("nMBID", obj.ID);
      cmd.Parameters.Add("nMBST", obj.TypeID);

      using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        using (var reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
        {
          while (reader.Read())
          {
            // Column 0 is read as Int64, so a NULL in it throws from GetInt64.
            var trm = reader.GetInt64(0);
            values.Add(trm);            
          }
        }
      }

      return values;
    }

  }
}
