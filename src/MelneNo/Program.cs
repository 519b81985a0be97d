using System;
using System.Linq;
using System.Windows.Forms;

namespace MelneNo
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // A running copy takes "show" and brings its window up; this start then ends.
            if (new PipeClient().Send("show", MainForm.pipeName))
            {
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args.Contains("/minimized")));
        }
    }
}
