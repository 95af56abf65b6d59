/*
 * Tests three round trips or readings for a typical phase. RTypicalPhaseParametersList goes
 * through DetokenizeParameters and back through TokenizeParameters. RTypicalPhaseBody goes through
 * CompatibleScript XML and back through LoadFromXML. RTypicalPhaseParameterInOperation reads its
 * ExecutionScript. Each round trip checks that names, types and flags come back as they went in.
 */
using System;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// A typical phase keeps its parameters as one text and each realization as a stored script;
    /// a phase in an operation names, for each phase parameter, the operation parameter it takes.
    /// </summary>
    [TestFixture]
    public class TypicalPhaseParameterTests
    {
        [Test]
        public void PhaseParametersSurviveTheirStoredText()
        {
            RTypicalPhaseParametersList list = new RTypicalPhaseParametersList();
            list.Add(new RTypicalPhaseParameter { Name = "nSUMM", Type = TypeOfParameter.Number, IsInput = true });
            list.Add(new RTypicalPhaseParameter { Name = "dDATE", Type = TypeOfParameter.DateTime, IsInput = true, IsOutput = true });

            RTypicalPhaseParametersList loaded = new RTypicalPhaseParametersList();
            // The text is loaded into a fresh list, so everything found comes only from the stored
            // text.
            loaded.TokenizeParameters(list.DetokenizeParameters());

            Assert.AreEqual(2, loaded.Count);
            Assert.AreEqual("dDATE", loaded[1].Name);
            Assert.AreEqual(TypeOfParameter.DateTime, loaded[1].Type);
            Assert.IsTrue(loaded[1].IsInput && loaded[1].IsOutput);
            // The output flag left unset on nSUMM is still false after the round trip, so flags
            // are kept per parameter.
            Assert.IsFalse(loaded[0].IsOutput);

            // Tokenizing an empty text replaces the earlier content and leaves the list empty.
            loaded.TokenizeParameters(string.Empty);
            Assert.AreEqual(0, loaded.Count);
        }

        [Test]
        public void RealizationSurvivesItsStoredScript()
        {
            RTypicalPhaseBody body = new RTypicalPhaseBody(null, true);
            body.New = true;
            body.Language = LanguagesOfScript.CSharp;
            body.IsRollback = true;
            body.AssemblyName = "QUARATOR.Core.dll";
            body.ClassName = "QUARATOR.Core.OperationEngine.PLSQLPhaseLongProcedureActivity";

            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            // CompatibleScript must be well-formed XML, because it is loaded into an XmlDocument
            // before LoadFromXML reads it.
            document.LoadXml(body.CompatibleScript);
            RTypicalPhaseBody loaded = new RTypicalPhaseBody(null, true);
            loaded.LoadFromXML(document.DocumentElement);

            Assert.AreEqual(LanguagesOfScript.CSharp, loaded.Language);
            Assert.IsTrue(loaded.IsRollback);
            Assert.AreEqual(body.AssemblyName, loaded.AssemblyName);
            Assert.AreEqual(body.ClassName, loaded.ClassName);
        }

        [Test]
        public void SettingTextNamesTheOperationParameter()
        {
            RTypicalPhaseParameterInOperation setting = new RTypicalPhaseParameterInOperation(null, new RTypicalPhaseParameter { Name = "nSUMM" });
            Assert.IsTrue(setting.IsEmpty);

            // A bare operation parameter name counts as a set, non-expression value. Expression
            // gives the text back, and Name stays the phase parameter's name.
            setting.ExecutionScript = "GL_SUMM";
            Assert.IsFalse(setting.IsEmpty);
            Assert.IsFalse(setting.IsExpression);
            Assert.AreEqual("GL_SUMM", setting.Expression);
            Assert.AreEqual("nSUMM", setting.Name);
        }
    }
}
