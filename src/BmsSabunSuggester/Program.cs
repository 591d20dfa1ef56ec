/*
 * Starts the Windows Forms message loop with Form1; STAThread is required for the form's
 * drag-and-drop and file dialogs.
 */
using System;
using System.Windows.Forms;

namespace BmsSabunSuggester
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
