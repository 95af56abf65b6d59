using System;
using System.Collections.Generic;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  ///   <para>Представляет сервис для ручного запуска сценария перехода поступивших ЭО.</para>
  /// </summary>
  [RServiceName("STATE_MACHINE.SetSelectedObjects", AutoAddErrorParam = false)]
  internal class RSetSelectedService : RExecServiceAdapter
  {
    private long[] m_narrID;
    private long[] m_narrTypeID;


    /// <summary>
    /// Both arrays are sized from Count. The collection must enumerate exactly that many items, or
    /// indexing fails or leaves trailing zeros.
    /// </summary>
    public RSetSelectedService(ICollection<IBDObjectReference> selectedObjects)
    {
      // Массив идентификаторов объектов.
      this.m_narrID = new long[selectedObjects.Count];
      // Массив идентификаторов типов объектов.
      this.m_narrTypeID = new long[selectedObjects.Count];

      // One shared index keeps the arrays aligned: entry i of each array describes the same
      // object.
      int iIndex = 0;
      // Заполняем массивы выбранными объектами.
      foreach (IBDObjectReference bdSelectedObj in selectedObjects)
      {
        // The identifier is cast to long, so any fractional part is dropped.
        this.m_narrID[iIndex] = (long)bdSelectedObj.ID;
        this.m_narrTypeID[iIndex] = bdSelectedObj.TypeID;
        iIndex++;
      }
    }

    /// <summary>
    ///   <para>Массив идентификаторов.</para>
    /// </summary>
    [RServiceProperty("p_arrID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
    public long[] ObjectsID
    {
      get { return this.m_narrID; }
    }

    /// <summary>
    ///   <para>Массив идентификаторов типов объектов.</para>
    /// </summary>
    [RServiceProperty("p_arrTypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
    public long[] ObjectsTypeID
    {
      get { return this.m_narrTypeID; }
    }
  }
}
