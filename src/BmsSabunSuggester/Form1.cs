/*
 * Builds an in-memory index of folders, keyed by the .ogg and .png base names each holds, and uses
 * it to pick the folder where a dropped chart file belongs. Dropping folders fills the shared dir
 * list recursively through AddDirectory, and the list can be saved to and reloaded from a text
 * file through DirInfo.Serialize and DirInfo.Load. Dropping a file runs SearchBms, which narrows
 * the list by the chart's sound names and shows the candidates. Selecting a candidate lists the
 * charts already in it, and the copy button then copies the last dropped file there. A file must
 * be dropped before the copy, since dropping a folder clears the remembered file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using Rentanix.BMSPlayer.Sequence;

namespace BmsSabunSuggester
{
    // 差分譜面のインストール先を推定するソフト
    class DirInfo
    {
        /// <summary>
        /// Absolute path, written first in the serialized line. The form also uses it to check that
        /// the folder still exists and as the copy target.
        /// </summary>
        public string FullPath;
        /// <summary>
        /// Holds the first Serialize result, which is returned unchanged on every later call.
        /// </summary>
        private string serializedCache;
        /// <summary>
        /// Only the keys matter, and the values stay null. Keys are base names without extension,
        /// so a chart that names kick.wav matches a folder that holds kick.ogg.
        /// </summary>
        public Dictionary<string, string> WavFiles = new Dictionary<string, string>();
        public Dictionary<string, string> BmpFiles = new Dictionary<string, string>();

        /// <summary>
        /// Instances come only from ReadDirectory or Load.
        /// </summary>
        private DirInfo() { }

        public bool ContainsWav(string path) { return WavFiles.ContainsKey(path); }
        public bool ContainsBmp(string path) { return BmpFiles.ContainsKey(path); }

        /// <summary>
        /// Scans just the given folder, not its subfolders; AddDirectory handles the recursion.
        /// Indexer assignment makes two files with the same base name collapse into one key instead
        /// of throwing.
        /// </summary>
        public static DirInfo ReadDirectory(string path)
        {
            DirInfo d = new DirInfo();
            d.FullPath = Path.GetFullPath(path);

            foreach (string file in Directory.GetFiles(path, "*.ogg"))
                d.WavFiles[Path.GetFileNameWithoutExtension(file)] = null;
            foreach (string file in Directory.GetFiles(path, "*.png"))
                d.BmpFiles[Path.GetFileNameWithoutExtension(file)] = null;

            return d;
        }

        public static DirInfo Load(string serialized)
        {
            DirInfo d = new DirInfo();

            string[] fields = serialized.Split('*');
            d.FullPath = fields[0];
            foreach (string s in fields[1].Split(new char[]{'/'},StringSplitOptions.RemoveEmptyEntries))
                d.WavFiles.Add(s, null);
            foreach (string s in fields[2].Split(new char[]{'/'},StringSplitOptions.RemoveEmptyEntries))
                d.BmpFiles.Add(s, null);

            return d;
        }

        public string Serialize()
        {
            if (serializedCache != null)
                return serializedCache;

            StringBuilder sb = new StringBuilder(4096);
            sb.Append(this.FullPath);
            sb.Append('*');

            foreach (string f in WavFiles.Keys)
            {
                sb.Append(f);
                sb.Append('/');
            }
            sb.Append('*');

            foreach (string f in BmpFiles.Keys)
            {
                sb.Append(f);
                sb.Append('/');
            }
            sb.Append('*');

            return (serializedCache = sb.ToString());
        }

        public override string ToString()
        {
            return FullPath;
        }
    }

    public partial class Form1 : Form
    {
        /// <summary>
        /// Shared by every handler and static, so it outlives any one Form1 instance. btnLoad_Click
        /// replaces it wholesale, and AddDirectory appends to it.
        /// </summary>
        static List<DirInfo> dir = new List<DirInfo>();

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Also wired to the form's own DragDrop, so drops anywhere on the window land here.
        /// Dropped paths are handled in order, and when several chart files are dropped the last
        /// one becomes the copy source.
        /// </summary>
        private void listBox1_DragDrop(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.All;

            String[] filenames = (String[])e.Data.GetData(DataFormats.FileDrop, true);
            if (filenames == null)
                return;
            foreach (string path in filenames)
            {
                if (Directory.Exists(path))
                {
                    int countBefore = dir.Count;
                    // Invoke called from the UI thread runs synchronously, so the count difference
                    // below is taken after the whole tree has been read.
                    this.Invoke(new Action<string>(AddDirectory), path);
                    this.labelStatus.Text = "追加完了 "+(dir.Count-countBefore)+"個のフォルダを読みました。\nBMSファイルをドロップするかフォルダを追加できます。";
                    // Forgets any earlier chart, so the copy button does nothing until a chart is
                    // dropped again.
                    dropedBmsFilename = null;
                }
                else
                {
                    this.Invoke(new Action<string>(SearchBms), path);
                    // Set only after SearchBms returns, so a chart whose read throws is not
                    // remembered.
                    dropedBmsFilename = path;
                }
            }
        }

        /// <summary>
        /// Works depth-first: it adds this folder, then each subfolder, so every directory in the
        /// tree gets an entry even when it holds no .ogg or .png files. DoEvents lets the status
        /// label repaint during long scans.
        /// </summary>
        void AddDirectory(string path)
        {
            path = Path.GetFullPath(path);

            this.labelStatus.Text = "追加中... " + path;
            Application.DoEvents();

            dir.Add(DirInfo.ReadDirectory(path));
            foreach (string s in Directory.GetDirectories(path))
                AddDirectory(s);
        }

        /// <summary>
        /// Reads the chart's sound and image name lists, but only the sound names drive the search.
        /// </summary>
        void SearchBms(string path)
        {
            Bms bms;

            labelStatus.Text = "BMS読み込み中...";
            using (FileStream fs = File.OpenRead(path))
                bms = new Bms(fs);

            bms.ParseInfo();

            List<string> wavData = new List<string>(1236);
            List<string> bmpData = new List<string>(1236);
            foreach (string name in bms.wavlist)
                if (name != null)
                    wavData.Add(Path.GetFileNameWithoutExtension(name));
            foreach (string name in bms.bmplist)
                if (name != null)
                    bmpData.Add(Path.GetFileNameWithoutExtension(name));

            // A file with no sound definitions is treated as not being a chart.
            if (wavData.Count == 0)
            {
                labelStatus.Text = "これわBMSですかね？　なんか、たぶん形式が違ってそうです...";
                return;
            }


            labelDropedInfo.Text = "インストール先を検索中: \n" + bms.infoData.ToString();

            // Narrows at random: each round picks one of the chart's sound names and keeps the
            // candidates that hold it. A pick that no candidate holds ends the search with the
            // previous set, reaching a single candidate also ends it, and at most 49 rounds run.
            // Example: of 1000 folders, a first pick held by 4 leaves 4, and a second pick held by
            // 1 leaves 1 and stops.
            List<DirInfo> t = dir, s;
            Random r = new Random();
            for (int i = 1; i < 50; i++)
            {
                labelStatus.Text = "検索中... L"+i+" : "+t.Count+"/"+dir.Count;
                string wav = wavData[r.Next(wavData.Count)];
                s = t.FindAll(d => d.ContainsWav(wav));

                if (s.Count == 0)
                    break;

                t = s;

                if (t.Count <=1)
                    break;
            }
            // Drops folders that were indexed earlier but no longer exist on disk.
            t.RemoveAll(di => !Directory.Exists(di.FullPath));

            if (t.Count == 0)
            {
                listBox1.Items.Clear();

                labelStatus.Text = "それっぽいフォルダが見つかりませんでした。";
                return;
            }


            labelStatus.Text = "集計中...";
            listBox1.Items.Clear();
            // DirInfo.ToString supplies the full path that is displayed.
            listBox1.Items.AddRange(t.ToArray());
            labelStatus.Text = "完了 - この辺にインストールすれば良いと思います。";
        }

        private void listBox1_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.All;
        }

        /// <summary>
        /// Writes a fixed header line, then one Serialize line per entry; btnLoad_Click rejects any
        /// file whose first line differs.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            saveFileDialog1.DefaultExt = ".txt";
            saveFileDialog1.FileName = "DirDB.txt";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                using (StreamWriter sw = new StreamWriter(saveFileDialog1.FileName))
                {
                    sw.WriteLine("これはBMSフォルダのデータベースなの");
                    foreach (DirInfo d in dir)
                        sw.WriteLine(d.Serialize());
                }
                labelStatus.Text = "OK." + dir.Count + "エントリを保存しました";
            }
        }

        /// <summary>
        /// Replaces the whole list rather than merging, and later folder drops append to the loaded
        /// entries. A malformed line throws from DirInfo.Load.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            openFileDialog1.DefaultExt = ".txt";
            openFileDialog1.FileName = "DirDB.txt";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                using (StreamReader sr = new StreamReader(openFileDialog1.FileName))
                {
                    if (sr.ReadLine() != "これはBMSフォルダのデータベースなの")
                    {
                        labelStatus.Text = "形式が違ってそうです...";
                        return;
                    }
                    dir = new List<DirInfo>();
                    while (!sr.EndOfStream)
                    {
                        dir.Add(DirInfo.Load(sr.ReadLine()));
                    }
                }
                labelStatus.Text = "OK." + dir.Count + "エントリを読み込みました。\nインストールしたいBMSファイルをドロップするか、さらにフォルダを追加できます。";
            }
        }

        /// <summary>
        /// A null selection is ignored.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            DirInfo d = (DirInfo)listBox1.SelectedItem;
            if (d == null) return;
            if (!Directory.Exists(d.FullPath))
            {
                labelStatus.Text = "フォルダが見つかりません。消しました？";
                return;
            }
                
            labelStatus.Text = "フォルダ内のBMSを検索中...";
            Application.DoEvents();

            string output = "選ばれたフォルダに含まれるBMSファイル:\n";
            List<Bms> bmsList = new List<Bms>();

            // The empty catch skips any file that fails to open or parse, so the listing shows
            // only readable charts.
            foreach (string file in Directory.GetFiles(d.FullPath, "*.bms"))
            {
                try
                {
                    using (FileStream fs = File.OpenRead(file))
                    {
                        Bms t = new Bms(fs);
                        t.ParseInfo();
                        bmsList.Add(t);
                    }
                }
                catch { }
            }
            foreach (string file in Directory.GetFiles(d.FullPath, "*.bme"))
            {
                try
                {
                    using (FileStream fs = File.OpenRead(file))
                    {
                        Bms t = new Bms(fs);
                        t.ParseInfo();
                        bmsList.Add(t);
                    }
                }
                catch { }
            }

            // Sorts ascending by play level, so the lowest levels are listed first.
            bmsList.Sort((x, y) => x.infoData.playlevel - y.infoData.playlevel);
            foreach (Bms p in bmsList)
                output += p.infoData.ToString() + "\n";

            labelStatus.Text = "ここにインストールするには、そこのボタンを押します。";
            labelSelectedInfo.Text = output;
        }

        string dropedBmsFilename;
        /// <summary>
        /// Needs both a remembered chart and a selected folder, and otherwise returns without a
        /// message. An existing file of the same name in the target folder is overwritten.
        /// </summary>
        private void btnCopy_Click(object sender, EventArgs e)
        {
            if (dropedBmsFilename == null)
                return;
            DirInfo d = (DirInfo)listBox1.SelectedItem;
            if (d == null)
                return;

            try
            {
                File.Copy(dropedBmsFilename, d.FullPath + "\\" + Path.GetFileName(dropedBmsFilename), true);
                labelStatus.Text = "BMSファイルをフォルダにコピーしました。";
            }
            catch(Exception er)
            {
                labelStatus.Text = "BMSファイルのコピーに失敗しました。\n"+er.Message;
                return;
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            labelStatus.Text = "BMSフォルダをドロップするか、リストを読み込んでください。";
        }
    }
}
