using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using QUARATOR.CYDALIX;
using TreeProject;

namespace QUARATOR.Tests.TreeProject
{
    /// <summary>
    /// The file exchange settings tool on a connection of the program's own pool: the main window
    /// and the query usage rule of the file types. The Oracle stand-in returns no rows, so the
    /// file types are put in through TypeOfFiles.Add as the add form does.
    /// </summary>
    [TestFixture]
    public class TreeProjectTests
    {
        private RSharedConnectionPool pool;
        private CYDALIXConnection connection;

        [SetUp]
        public void SetUp()
        {
            pool = new RSharedConnectionPool(new RSimpleConnectionInfoProvider("user", "password", "localhost"), 1, 60);
            connection = (CYDALIXConnection)pool.GetProvider();
        }

        [TearDown]
        public void TearDown()
        {
            pool.Dispose();
        }

        private static StructTypeOfFile FileType(int format, string nameInFormat, string query)
        {
            StructTypeOfFile type = new StructTypeOfFile();
            type.Index = format;
            type.NameInFormat = nameInFormat;
            type.Name = "Тип " + nameInFormat;
            type.TypeForm = "ALG" + nameInFormat;
            type.Type = "";
            type.Query = query;
            return type;
        }

        [Test]
        public void MainWindowOpensTheFormatFormAsItsChild()
        {
            using (Form1 main = new Form1(true, connection))
            {
                main.Show();
                Assert.IsTrue(main.IsMdiContainer);
                Assert.AreEqual(main.FormatsF.Count, main.Tree.Nodes.Count);

                main.Tree.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Добавить формат").PerformClick();

                Assert.AreEqual(1, main.MdiChildren.Length);
                Assert.IsInstanceOf<FormatForm>(main.MdiChildren[0]);
            }
        }

        /// <summary>
        /// A file type's Query lists query numbers before the first '^'; typing a number lists
        /// every type that uses it, and a number only in the part after '^' does not count.
        /// </summary>
        [Test]
        public void QueryNumberListsTheFileTypesThatUseIt()
        {
            TypeOfFiles types = new TypeOfFiles();
            types.Add(FileType(81, "A", "3,12^x"), new StructAddTypeOfFile(), connection);
            types.Add(FileType(81, "B", "12"), new StructAddTypeOfFile(), connection);
            types.Add(FileType(82, "C", "4^12"), new StructAddTypeOfFile(), connection);

            using (NQAddFile form = new NQAddFile(connection, types, null, false))
            {
                form.Init();
                ((TextBox)form.Controls["TBNumber"]).Text = "12";
                ListBox places = (ListBox)form.Controls["LBPlaces"];

                Assert.AreEqual(2, places.Items.Count);
                StringAssert.Contains("fltp=A", places.Items[0].ToString());
                StringAssert.Contains("fltp=B", places.Items[1].ToString());
                Assert.AreEqual(12, form.NumberQ);
            }
        }
    }
}
