/*
 * Runs Form1 end to end against a throwaway song library in a temp folder. Each test builds a form
 * on its own STA thread through OnForm and uses reflection to call private handlers and read
 * private controls. Each test feeds input through dropped paths, button clicks and list selection,
 * then checks the status label, other labels, the list and the files on disk. The folder index is
 * a static field, so ClearIndex resets it before each test and between the two forms of the
 * save/load test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace BmsSabunSuggester.Tests
{
    // Drives Form1 through its handlers as its controls' events call them, on a UI thread of its own.
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// Includes Static because the index field "dir" is static.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own folder, and Dispose
        /// removes it.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "sabun-" + Guid.NewGuid().ToString("N"));
        readonly string songA, chart;

        public Form1Tests()
        {
            songA = Path.Combine(root, "lib", "SongA");
            string songB = Path.Combine(root, "lib", "SongB");
            Directory.CreateDirectory(songA);
            Directory.CreateDirectory(Path.Combine(songB, "empty"));
            foreach (string name in new[] { "kick.ogg", "snare.ogg", "hat.ogg", "bg.png" })
                File.WriteAllText(Path.Combine(songA, name), "");
            foreach (string name in new[] { "piano.ogg", "bass.ogg" })
                File.WriteAllText(Path.Combine(songB, name), "");
            // The two charts inside SongA differ only in title and level; they feed the
            // level-sorted listing.
            File.WriteAllText(Path.Combine(songA, "hard.bme"), "#TITLE Hard\n#PLAYLEVEL 5\n#WAV01 kick.wav\n");
            File.WriteAllText(Path.Combine(songA, "easy.bms"), "#TITLE Easy\n#PLAYLEVEL 3\n#WAV01 kick.wav\n");
            chart = Path.Combine(root, "sabun.bme");
            // All three sounds named here exist only in SongA, as .ogg files, although the chart
            // names them .wav.
            File.WriteAllText(chart, "#TITLE Another\n#PLAYLEVEL 9\n#WAV01 kick.wav\n#WAV02 snare.wav\n#WAV03 hat.wav\n#00111:010203\n");
            ClearIndex();
        }

        // Form1's folder index is static: each test starts from an empty one.
        static void ClearIndex()
        {
            FieldInfo dir = typeof(Form1).GetField("dir", Private);
            dir.SetValue(null, Activator.CreateInstance(dir.FieldType));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        static void OnForm(Action<Form1> steps)
        {
            Exception failure = null;
            Thread ui = new Thread(() =>
            {
                try
                {
                    using (Form1 form = new Form1())
                    {
                        form.Show();
                        // Lets the newly shown form handle its pending messages before the steps
                        // run.
                        Application.DoEvents();
                        steps(form);
                    }
                }
                catch (Exception e) { failure = e; }
            });
            // WinForms controls, OLE drag data and file dialogs need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Waits for the form to close; an exception caught on the UI thread is rethrown here,
            // wrapped, so the test fails on the test thread.
            ui.Join();
            if (failure != null)
                throw new Exception("on the form's thread", failure);
        }

        static T Field<T>(Form1 form, string name)
        {
            return (T)typeof(Form1).GetField(name, Private).GetValue(form);
        }

        static void Drop(Form1 form, params string[] paths)
        {
            // File-drop data holding the paths, with zero key state and coordinates.
            DragEventArgs e = new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            // Calls the list box's drop handler directly, with the form as sender.
            typeof(Form1).GetMethod("listBox1_DragDrop", Private).Invoke(form, new object[] { form, e });
        }

        void DropLibraryAndChart(Form1 form)
        {
            Drop(form, Path.Combine(root, "lib"));
            Drop(form, chart);
        }

        static string Status(Form1 form)
        {
            return Field<Label>(form, "labelStatus").Text;
        }

        // Clicks the button and, once its file dialog is open, answers it with the path.
        static void ClickThroughDialog(Form1 form, string button, string path)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    // Skips the form itself; any other open window with a control showing
                    // "DirDB.txt" is taken to be the dialog.
                    Control name = open == form ? null : FindByText(open, "DirDB.txt");
                    if (name == null)
                        continue;
                    timer.Stop();
                    name.Text = path;
                    // Confirms the dialog as pressing its default button would.
                    open.AcceptButton.PerformClick();
                    return;
                }
            };
            timer.Start();
            Field<Button>(form, button).PerformClick();
            // PerformClick returns only after the button's handler and its dialog finish, so the
            // timer ticks while the dialog is running.
            timer.Dispose();
        }

        static Control FindByText(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                // Depth-first search; the first match in control order wins.
                Control found = c.Text == text ? c : FindByText(c, text);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void DroppingAFolderIndexesItAndEverySubfolder()
        {
            OnForm(form =>
            {
                Drop(form, Path.Combine(root, "lib"));
                // The four folders are lib, SongA, SongB and SongB's empty subfolder.
                Assert.StartsWith("追加完了 4個のフォルダを読みました。", Status(form));
            });
        }

        [Fact]
        public void DroppingAChartListsTheFoldersHoldingItsSounds()
        {
            OnForm(form =>
            {
                DropLibraryAndChart(form);
                ListBox list = Field<ListBox>(form, "listBox1");
                // Only SongA holds every sound the chart names, so it is the single entry.
                Assert.Equal(songA, Assert.Single(list.Items.Cast<object>()).ToString());
                Assert.Contains("Another", Field<Label>(form, "labelDropedInfo").Text);

                // Its sounds are split between SongA and SongB: each round tests every folder
                // against one name, so one of the two is left.
                string split = Path.Combine(root, "split.bme");
                File.WriteAllText(split, "#WAV01 kick.wav\n#WAV02 piano.wav\n");
                // Repeated drops check that the result always comes down to exactly one folder.
                for (int i = 0; i < 20; i++)
                {
                    Drop(form, split);
                    Assert.Single(list.Items.Cast<object>());
                }

                string notAChart = Path.Combine(root, "readme.txt");
                File.WriteAllText(notAChart, "hello\n");
                Drop(form, notAChart);
                // A file without chart content changes the status message.
                Assert.StartsWith("これわBMSですかね？", Status(form));
            });
        }

        [Fact]
        public void SelectingAFolderListsItsChartsByLevel()
        {
            OnForm(form =>
            {
                DropLibraryAndChart(form);
                Field<ListBox>(form, "listBox1").SelectedIndex = 0;
                string[] lines = Field<Label>(form, "labelSelectedInfo").Text.Split('\n');
                Assert.Equal("(\u266ax3) [] Easy - ", lines[1]);
                Assert.Equal("(\u266ax5) [] Hard - ", lines[2]);
            });
        }

        [Fact]
        public void InstallCopiesTheDroppedChartIntoTheSelectedFolder()
        {
            OnForm(form =>
            {
                DropLibraryAndChart(form);
                Field<ListBox>(form, "listBox1").SelectedIndex = 0;
                Field<Button>(form, "btnCopy").PerformClick();
                Assert.Equal("BMSファイルをフォルダにコピーしました。", Status(form));
                // The copy keeps the dropped chart's file name and its exact content.
                Assert.Equal(File.ReadAllText(chart), File.ReadAllText(Path.Combine(songA, "sabun.bme")));
            });
        }

        [Fact]
        public void SavedIndexLoadsBackTheSame()
        {
            string saved = Path.Combine(root, "saved.txt"), again = Path.Combine(root, "again.txt");
            OnForm(form =>
            {
                Drop(form, Path.Combine(root, "lib"));
                ClickThroughDialog(form, "buttonSave", saved);
                Assert.Equal("OK.4エントリを保存しました", Status(form));
            });
            string[] lines = File.ReadAllLines(saved);
            Assert.Equal("これはBMSフォルダのデータベースなの", lines[0]);
            // One header line plus one line per indexed folder.
            Assert.Equal(5, lines.Length);
            // SongA's line starts with its path and "*", lists sound names each followed by "/",
            // and ends with the image name bg.
            Assert.Contains(lines, l => l.StartsWith(songA + "*") && l.EndsWith("*bg/*") && l.Contains("kick/"));

            // Because the index is static, it must be emptied here, or the load would add to what
            // is already there.
            ClearIndex();
            OnForm(form =>
            {
                ClickThroughDialog(form, "btnLoad", saved);
                Assert.StartsWith("OK.4エントリを読み込みました。", Status(form));
                ClickThroughDialog(form, "buttonSave", again);
            });
            // Saving right after loading must reproduce the first file line for line.
            Assert.Equal(lines, File.ReadAllLines(again));
        }
    }
}
