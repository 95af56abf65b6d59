/*
 * NUnit tests for ROverloaderModel that drive saving and loading through ActionCommand, passing a
 * command name as a string. The createFile helper builds a model around
 * OverloaderTests.GetTestOverloader in ObjectFile mode, points it at a fresh temporary file and
 * executes a save command. The file tests then check the result, either by parsing it as XML or by
 * loading it into a second model. The separate-file test checks the directory layout that
 * SaveToSeparateFile produces for each item.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Common;
using QUARATOR.Common.Tests.Helpers;
using QUARATOR.Core;
using QUARATOR.Core.Tests;
using QUARATOR.Core.Tests.ObjectTests;
using QUARATOR.SpecialControls.Overloader;
using QUARATOR.TypeManager.Overloader;

namespace QUARATOR.Object.Tests.ObjectTests.LoadObjectTest
{
    [TestFixture]
    public class OverloaderModelTest
    {
        [OneTimeSetUp]
        public static void Initialize()
        {
            TestHelper.InitSimpleRwsConnection();
        }

        [Test]
        public void SaveToFileTest()
        {
            ROverloaderModel om = createFile();
            // The file must exist after the save, and XmlDocument.Load below throws XmlException
            // if its content is not well-formed XML.
            FileAssert.Exists(om.FileName);

            //Пытаемся открыть 
            var doc = new System.Xml.XmlDocument();
            doc.Load(om.FileName);
            File.Delete(om.FileName);
        }

        [Test]
        public void LoadFromFile()
        {
            ROverloaderModel om = createFile();
            // A second model in Load mode reads the file the first one wrote, and both must end up
            // with the same number of items.
            ROverloaderModel om1 = new ROverloaderModel(TestHelper.Activity) {Mode = OverloaderMode.Load, FileName = om.FileName};
            om1.ActionCommand.Execute("LoadFromFile");
            Assert.AreEqual(om.Overloader.ItemCollection.Count, om1.Overloader.ItemCollection.Count);
        }

        [Test]
        public void SaveToseparateFileTest()
        {
            var model = new ROverloaderModel(TestHelper.Activity) { Mode = OverloaderMode.ObjectFile };
            model.Overloader = OverloaderTests.GetTestOverloader();
            model.Overloader.Mode = OverloaderMode.ObjectFile;
            string dirPath = Path.GetTempPath()+Path.DirectorySeparatorChar+"myTMP";
            // Any directory left from an earlier run is removed first, so the existence checks
            // below can only pass on files written by this run.
            if (Directory.Exists(dirPath)) Directory.Delete(dirPath,true);
            model.DirectoryName = dirPath;
            model.ActionCommand.Execute("SaveToSeparateFile");
            try
            {
                if (!Directory.Exists(dirPath)) throw new Exception("Не сформирована директория "+dirPath);
                foreach (ROverloaderItem item in model.Overloader.ItemCollection)
                {
                    // Disabled items are skipped, so no file is expected for them.
                    if (item.Disabled) continue;
                    // Casting to RObjectStandardTypes makes typeObject print as the enum member's
                    // name in the path, or as the number when no member has that value.
                    var typeObject = (RObjectStandardTypes) item.LoadedObjectTypeId;
                    var fileName = item.ItemObjectName;
                    // Items with type id 616 are expected under their short name, and all other
                    // items under their full object name.
                    if (item.LoadedObjectTypeId == 616) fileName = item.ItemObjectShortName;
                    fileName = FileHelper.GetCorrectFileName(fileName);
                    // Expected layout is dirPath/Type/Name.TypeXML; for example, an item of type
                    // Foo named Bar is expected at dirPath/Foo/Bar.FooXML.
                    var filePath = dirPath + Path.DirectorySeparatorChar + typeObject + Path.DirectorySeparatorChar + fileName +
                                "." + typeObject + "XML";
                    FileAssert.Exists(filePath);
                }
            }
            finally
            {
                // The directory is removed even when an expected file is missing.
                if (Directory.Exists(dirPath)) Directory.Delete(dirPath,true);
            }
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty file and returns its path, so the save command
        /// writes over an existing file; the default command is SaveToFile.
        /// </summary>
        private static ROverloaderModel createFile(string commandParameter = "SaveToFile")
        {
            ROverloaderModel om = new ROverloaderModel(TestHelper.Activity) {Mode = OverloaderMode.ObjectFile};
            om.Overloader = OverloaderTests.GetTestOverloader();
            om.Overloader.Mode = OverloaderMode.ObjectFile;
            //Создаем файл
            om.FileName = Path.GetTempFileName();
            om.ActionCommand.Execute(commandParameter);
            return om;
        }
    }
}
