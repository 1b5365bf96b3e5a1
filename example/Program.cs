using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;


namespace panel_template
{
    public static class Program
    {
        /// <summary>
        /// Arguments: [family] [size] [topic size] [title size], and the word rtl anywhere.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string[] words = args.Where(word => word != "rtl").ToArray();
            float[] sizes = new float[3];
            for (int i = 0; i < sizes.Length && i + 1 < words.Length; i++)
            {
                // A word that is no number stays 0 and goes through the panel's own rules.
                float.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out sizes[i]);
            }
            CPanelTemplate.SetFontProperties(words.Length > 0 ? words[0] : null, sizes[0], sizes[1], sizes[2]);

            CPanelTemplate panel = new CPanelTemplate();
            panel.Dock = DockStyle.Fill;
            panel.AutoScroll = true;
            panel.Right2Left = args.Contains("rtl");
            panel.deleOnMouseActivate = () => Console.WriteLine("mouse activate");

            AddLabel(panel, "Title", new Point(10, 10)).Font = new Font(panel.Font.FontFamily, CPanelTemplate.TITLE_FONT_SIZE);
            AddLabel(panel, "Topic", new Point(10, 50)).Font = new Font(panel.Font.FontFamily, CPanelTemplate.TOPIC_FONT_SIZE);

            // The button takes the focus at start, so the spin box has it only once entered, and Tab leaves it.
            Button close = new Button();
            close.Text = "Close";
            close.Location = new Point(10, 90);
            panel.Controls.Add(close);

            NumericUpDown spin = new NumericUpDown();
            spin.Location = new Point(100, 90);
            spin.Enter += (sender, e) => panel.isSpinFocus = true;
            spin.Leave += (sender, e) => panel.isSpinFocus = false;
            panel.Controls.Add(spin);

            // Lines that reach past the window's right and bottom edges, so both scroll bars show.
            for (int i = 1; i <= 20; i++)
            {
                AddLabel(panel, "Line " + i, new Point(10 + i * 20, 100 + i * 30));
            }

            Form form = new Form();
            form.Text = "CPanelTemplate";
            form.ClientSize = new Size(400, 300);
            form.Controls.Add(panel);
            close.Click += (sender, e) => form.Close();

            Console.WriteLine("font {0} {1}, topic {2}, title {3}, Right2Left {4}", panel.Font.OriginalFontName,
                panel.Font.Size, CPanelTemplate.TOPIC_FONT_SIZE, CPanelTemplate.TITLE_FONT_SIZE, panel.Right2Left);
            Application.Run(form);
        }

        private static Label AddLabel(Control parent, string text, Point location)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Location = location;
            parent.Controls.Add(label);
            return label;
        }
    }
}
