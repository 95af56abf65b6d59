/*
 * Tests typical phases of type 103, cast to RTypicalPhase, on the phases returned by GetAllPhases.
 * It checks an XML round trip, and it checks that XML produced by TypicalPhaseXml loads into a
 * fresh object equal to the stored one. It also runs a full merge test through ObjectTestsBase.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;

using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Core;
using QUARATOR.Object.Tests.ObjectTestsForTransfer;

namespace QUARATOR.Object.Tests
{
  /// <summary>
  /// Тесты на типовые фазы
  /// </summary>
  public class PhaseTests
  {
    /// <summary>
    /// Тип объекта
    /// </summary>
    private static long _objType = 103;

    /// <summary>
    /// Выполняет тесты на выгрузка в XML и загрузка обратно  фаз
    /// </summary>
    [Test]
    [TestCaseSource("GetAllPhases")]
    public void XmlTestPhaseById(decimal id)
    {

      ObjectTestsBase.XmlTest(_objType, id, true);
    }
    [Test]
    [TestCaseSource("GetAllPhases")] 
    public void LoadOldXmlTest(decimal id)
    {
      // The stored phase is loaded by id. It then serves both as the XML source and as the
      // reference in the comparison below.
      var obj = RBusinessObjectFactory.Current.CreateObject(id, _objType) as RTypicalPhase;

      var doc = new System.Xml.XmlDocument();
      string xml = TypicalPhaseXml.PhaseToXmlOb(id, false).Content;
      System.Xml.XmlNode node = doc.CreateElement("root");
      // InnerXml parses the fragment as child content, so the PhaseToXmlOb output needs a parent
      // element; the "root" element is only a holder and is never added to doc.
      node.InnerXml = xml;
      obj.AppendToXML(node);
      var obj2 = RBusinessObjectFactory.Current.CreateObject(_objType) as RObject;
      // obj2 is read from node.FirstChild, the first element under root, after both PhaseToXmlOb
      // and obj.AppendToXML have written into that node.
      obj2.LoadFromXML(node.FirstChild);

      // Writes the combined XML to the debug protocol so a failed comparison can be inspected.
      REnvironment.Current.Protocol.PutDebugMessage(node.InnerXml);
      var res = obj.Compare(obj2);
      Assert.IsTrue(res.AreEqual, "Объекты различаются "+ res.Differense );
    }


    [TestCase(1000)]
    public void OldXmlTest(decimal id)
     {
       var obj = RBusinessObjectFactory.Current.CreateObject(id, _objType) as RTypicalPhase;
       var xml = obj.GetXmlString();
    }



    /// <summary>
    /// Выполняет тесты на  слияние объектов
    /// </summary>
    [Test]
    [TestCaseSource("GetAllPhases")]
    public void MergeTestPhaseById(decimal id)
    {
      ObjectTestsBase.FullTest(_objType, id,false,true);
    }

    /// <summary>
    /// Возвращает типовые фазы для теста
    /// </summary>
    /// <returns></returns>
    public static List<TestCaseData> GetAllPhases()
    {
      // The raw filter "T12PHTP <100" limits which phases are fetched and is passed with 0 as the
      // second argument.
      return ObjectTestsBase.GetAllObjectsIdByType(_objType, 0, @"T12PHTP <100");
    }

  }
}
