using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using NUnit.Framework;

namespace QUARATOR.Tests.RunDll
{
    /// <summary>
    /// The start and the controls load their dictionaries, views and images by address from the one built
    /// assembly (/QUARATOR.Core;component/path); WPF finds such a resource in the assembly's
    /// QUARATOR.Core.g.resources under its path in lower case, a compiled XAML with .baml for .xaml.
    /// The code reads its other resources by name from the assembly's resource sets, through their classes.
    /// </summary>
    [TestFixture]
    public class StartResourcesTests
    {
        [Test]
        public void EveryAddressThatTheStartAndTheControlsLoadIsAResourceOfTheAssembly()
        {
            string[] addresses =
            {
                // RunDll.InitializeGupta2NetBridge2: the error template of every element, the forms' logo, the AeroLite theme
                "/QUARATOR.Core;Component/Resources/ErrorTemplate.xaml",
                RunAssembly.Resources.GUPTA_LOGOPATH,
                "/QUARATOR.Core;Component/Resources/AeroLiteResources.xaml",
                // the theme and the filter styles of RResourceDictionary and RFilterDictionary, the report parameter
                // viewer's view, the cell templates of an object's link, the controls' default styles
                "QUARATOR.Core;component/Themes/DefaultTheme.xaml",
                "QUARATOR.Core;component/Themes/FilterStyles.xaml",
                "/QUARATOR.Core;component/sqlparameters/rreportparametrviewer.xaml",
                "/QUARATOR.Core;component/Resources/DefaultLinkDataTemplate.xaml",
                "/QUARATOR.Core;component/Themes/Generic.xaml",
                // images: of the filtering lists' buttons, of the reports' kinds (Images), of RTreeView's and
                // AddInfoView's menus (RResourceDictionary)
                "pack://application:,,,/QUARATOR.Core;component/Resources/Images/Filter_16x16.png",
                "pack://application:,,,/QUARATOR.Core;component/Resources/Images/FetchAll_16x16.png",
                "pack://application:,,,/QUARATOR.Core;component/Resources/Images/ExcelAll_32x32.png",
                "pack://application:,,,/QUARATOR.Core;component/Resources/Images/SQL_16x16.png",
                "pack://application:,,,/QUARATOR.Core;component/Resources/Images/ArrowUpDown.png",
                "pack://application:,,,/QUARATOR.Core;component/Resources/Images/SaveSetting.png",
            };
            HashSet<string> resources = new HashSet<string>();
            System.Reflection.Assembly assembly = typeof(RunAssembly.Resources).Assembly;
            using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"))
            using (ResourceReader reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    resources.Add((string)entry.Key);
                }
            }

            List<string> missing = addresses.Where(address => !resources.Contains(ResourceName(address))).ToList();

            CollectionAssert.IsEmpty(missing);
        }

        [Test]
        public void EveryNameThatTheCodeReadsFromAResourceSetIsInIt()
        {
            // the start's messages and logo, the operation engine's SQL, the report editor's highlighting rules,
            // the menu items' icons, the data layer's wait cursor
            string[] sets =
            {
                "RunAssembly.Resources", "QUARATOR.OperationEngine.Resources.Resources", "QUARATOR.ReportGeneration.Properties.Resources",
                "QUARATOR.View.Core.Properties.Resources", "QUARATOR.CYDALIX.Resources",
            };
            System.Reflection.Assembly assembly = typeof(RunAssembly.Resources).Assembly;

            List<string> missing = (from set in sets
                                    from property in assembly.GetType(set, true).GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                                    where property.Name != "ResourceManager" && property.Name != "Culture" && property.GetValue(null) == null
                                    select set + "." + property.Name).ToList();

            CollectionAssert.IsEmpty(missing);
        }

        private static string ResourceName(string address)
        {
            const string component = ";component/";
            string path = address.Substring(address.IndexOf(component, StringComparison.OrdinalIgnoreCase) + component.Length).ToLowerInvariant();
            return path.EndsWith(".xaml") ? path.Substring(0, path.Length - ".xaml".Length) + ".baml" : path;
        }
    }
}
