// Plays Word for the add-in: opens the .docx named on the command line in the Word stand-in, loads
// the add-in as Word does (ThisAddIn and its Startup), shows its task pane in a window until that
// window is closed, then closes the document and unloads the add-in, printing each step.
using System;
using System.IO;
using System.Windows.Forms;
using import_questions_c;
using Microsoft.Office.Tools.Word;
using Word = Microsoft.Office.Interop.Word;

namespace WordHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: WordHost.exe PAPER.docx");
                return 2;
            }
            Word.Application word = new Word.Application { Visible = true };
            object file = Path.GetFullPath(args[0]), m = Type.Missing;
            Word.Document document = word.Documents.Open(ref file, ref m, ref m, ref m, ref m, ref m, ref m, ref m,
                ref m, ref m, ref m, ref m, ref m, ref m, ref m, ref m);
            Console.WriteLine("Word: opened {0}: {1} paragraphs, {2} pictures, {3} bookmarks", file,
                document.Content.Paragraphs.Count, document.Content.InlineShapes.Count, document.Bookmarks.Count);

            ThisAddIn addIn = new ThisAddIn(new ApplicationFactory(), word);
            Console.WriteLine("Word: starting the add-in");
            try
            {
                addIn.FinishInitialization();
                Console.WriteLine("add-in: started, its task pane is shown");
                Application.Run(Application.OpenForms[0]);
                Console.WriteLine("Word: closing the document");
                ((Word._Document)document).Close(ref m, ref m, ref m);
            }
            catch (Exception e)
            {
                Console.WriteLine("add-in: its start stopped: {0}: {1}", e.GetType().Name, e.Message);
            }
            addIn.OnShutdown();
            Console.WriteLine("Word: add-in unloaded, {0} document(s) open", word.Documents.Count);
            return 0;
        }
    }
}
