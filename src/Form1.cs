/*
 * Builds a form of four labelled text boxes (server, database, table, DBF file) and an Export
 * button that constructs a SqlBatchSrc from their current texts on each click.
 */
using System.Windows.Forms;

namespace Import_Export_Wizard
{
    class Form1 : Form
    {
        TextBox[] boxes = new TextBox[4];

        public Form1()
        {
            string[] labels = { "Server", "Database", "Table", "DBF file" };
            for (int i = 0; i < boxes.Length; i++)
            {
                // Rows are 30 pixels apart. Each label starts 3 pixels lower than its box (13
                // against 10).
                Controls.Add(new Label { Text = labels[i], Left = 10, Top = 13 + 30 * i });
                Controls.Add(boxes[i] = new TextBox { Left = 115, Top = 10 + 30 * i, Width = 160 });
            }
            Button export = new Button { Text = "Export", Left = 115, Top = 130 };
            export.Click += (s, e) => new SqlBatchSrc(boxes[0].Text, boxes[1].Text, boxes[2].Text, boxes[3].Text);
            Controls.Add(export);
        }
    }
}
