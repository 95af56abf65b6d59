using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using TreeProject;

namespace QUARATOR.Tests.TreeProject
{
    /// <summary>
    /// The tree project's editors on input that needs no database: TreeProjectTests stays out of
    /// the run because whatever reads through CYDALIXCommand does not load under Mono.
    /// </summary>
    [TestFixture]
    public class TreeProjectEditorTests
    {
        /// <summary>
        /// "Edit" on a subfield list with no rows opens no editor and raises no error.
        /// </summary>
        [Test]
        public void EditOnAnEmptySubfieldListOpensNothing()
        {
            using (MainFormSubfields subfields = new MainFormSubfields(null, false, new MessageFile()))
            {
                subfields.Show();
                DataGridView grid = (DataGridView)subfields.Controls["dataGridView1"];

                grid.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Редактировать").PerformClick();

                Assert.IsFalse(System.Windows.Forms.Application.OpenForms.OfType<SubfieldRedactForm>().Any());
            }
        }

        /// <summary>
        /// A fix query typed after the separators were erased from the message type's query keeps
        /// that text as the first part and leaves the field list empty.
        /// </summary>
        [Test]
        public void FixQueryTypedIntoAQueryWithoutSeparatorsIsAppended()
        {
            using (MessageTypeAddForm messageType = new MessageTypeAddForm())
            {
                Control query = messageType.Controls.Find("TBQuery", true)[0];
                query.Text = "select 1";

                messageType.Controls.Find("TBQFix", true)[0].Text = "fix";

                Assert.AreEqual("select 1^^fix", query.Text);
            }
        }
    }
}
