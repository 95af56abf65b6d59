using System;
using System.Linq;
using System.Windows.Forms;
using AddInfo;
using AddInfoTree;

namespace my
{
    /// <summary>
    /// Окно дерева дополнительной информации: каждое поле структуры AddInfo - узел с подписью и значением,
    /// вложенные поля - дочерние узлы. Двойной щелчок по редактируемому полю открывает окно ввода значения.
    /// SaveChange становится true только после команды "Сохранить".
    /// </summary>
    public class XmlTreeView : Form
    {
        public XML_Arr xml_A;
        public bool SaveChange = false;

        private myTree tree;
        private MenuStrip menu;

        public XmlTreeView(XML_Arr xml_A)
        {
            this.xml_A = xml_A;

            tree = new myTree();
            tree.Dock = DockStyle.Fill;
            tree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(tree_NodeMouseDoubleClick);

            menu = new MenuStrip();
            if (xml_A.isRed)
            {
                menu.Items.Add("Сохранить", null, new EventHandler(save_Click));
            }
            menu.Items.Add("Отмена", null, new EventHandler(cancel_Click));

            Controls.Add(tree);
            Controls.Add(menu);
            MainMenuStrip = menu;
            Text = xml_A.ObjectName;
            Width = 800;
            Height = 600;

            // Корневые поля - те, чей родитель не является ни одним из полей структуры
            XML_T[] roots = xml_A.xml_types.Where(r => !xml_A.xml_types.Any(p => p.crnt == r.prnt)).ToArray();
            AddNodes(tree.Nodes, roots);
            tree.ExpandAll();
        }

        /// <summary>
        /// Копия поля с номером записи RECN содержит копии дочерних полей, у которых номер родительской записи равен RECN.
        /// </summary>
        private void AddNodes(TreeNodeCollection nodes, XML_T[] records)
        {
            foreach (XML_T record in records.OrderBy(r => r.inds).ThenBy(r => r.B88RECN))
            {
                TreeNode node = nodes.Add(record.id, NodeText(record));
                node.Tag = record;
                AddNodes(node.Nodes, xml_A.GetLevel_(record.crnt).Where(c => c.B88PRCN == record.B88RECN).ToArray());
            }
        }

        private static string NodeText(XML_T record)
        {
            return record.INTM + ": " + record.SetValue();
        }

        private void tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            XML_T record = e.Node.Tag as XML_T;
            if (record == null || !xml_A.isRed || !record.isRed)
            {
                return;
            }
            unput input = new unput(record.INTM, record.GetValue(), true);
            input.TEXT = null;
            input.ShowDialog(this);
            if (input.TEXT != null)
            {
                record.SetValue(input.TEXT);
                e.Node.Text = NodeText(record);
            }
        }

        private void save_Click(object sender, EventArgs e)
        {
            SaveChange = true;
            Close();
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            SaveChange = false;
            Close();
        }
    }
}
